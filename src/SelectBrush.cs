/*
 * Switches the application's colour theme by merging a style dictionary from the UIUTL assembly
 * into the application resources, then records the chosen name in TYcfg.STYLE_COLOR. A single
 * shared instance is reached through Current.
 */
using System;
using System.Windows;


namespace TextYomerun
{
    /// <summary>
    /// Brush操作クラス
    /// </summary>
    public class SelectBrush
    {
        /// <summary>
        /// SelectBrush class
        /// </summary>
        public static SelectBrush Current { get; } = new SelectBrush();

        /// <summary>
        /// private
        /// </summary>
        private SelectBrush()
        { }
        
        /// <summary>
        /// Style Color
        /// </summary>
        public void ChangeStyleColor(string BrushName)
        {
            ResourceDictionary rd = new ResourceDictionary();                       //ResourceDictionaryのインスタンスを作成
            // The dictionary is merged before its Source is set, and each call adds another one.
            // In a WPF lookup the last merged dictionary wins, so the newest theme overrides the
            // earlier ones, which stay in the list.
            Application.Current.Resources.MergedDictionaries.Add(rd);                    //アプリケーションのResourceDictionaryに、さきほどのResourceDictionaryを追加する
            string StyleFileName;
            switch (BrushName)                            //スタイルを変更
            {
                case "None":
                    StyleFileName = "BrushNone";
                    break;
                case "Blue":
                    StyleFileName = "BrushBlue";
                    break;
                case "Green":
                    StyleFileName = "BrushGreen";
                    break;
                case "Orange":
                    StyleFileName = "BrushOrange";
                    break;
                case "Purple":
                    StyleFileName = "BrushPurple";
                    break;
                case "SkyBlue":
                    StyleFileName = "BrushSkyBlue";
                    break;
                case "Red":
                    StyleFileName = "BrushRed";
                    break;
                case "Yellow":
                    StyleFileName = "BrushYellow";
                    break;
                // Any unlisted name, including null, loads BrushNone.
                default:
                    StyleFileName = "BrushNone";
                    break;
            }

            // If the pack URI cannot be loaded, a message is shown and the empty dictionary stays
            // merged. STYLE_COLOR is still set to BrushName as passed, not to the mapped file
            // name.
            try
            {
                // 外部プロジェクトのリソース読み込みの場合は以下のように記載
                rd.Source = new Uri("pack://application:,,,/UIUTL;component/Styles/" + StyleFileName + ".xaml", UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Component - Style", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            //色を設定ファイルに保存
            TYcfg.STYLE_COLOR = BrushName;
        }
    }
}
