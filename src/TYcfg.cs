using System.Collections.Generic;
using System.Xml.Serialization;

namespace TextYomerun
{
    /// <summary>
    /// TY7 設定ファイル構造体
    /// Config.cs = "TextYomerun.exe.config"
    /// </summary>
    internal static class TYcfg
    {
        /// <summary>
        /// 読み上げ速度
        /// </summary>
        public static int Set_Vol, Set_Rate;

        /// <summary>
        /// アプリケーションの現在点
        /// </summary>
        [XmlIgnore]
        public static string CurDir = "";

        /// <summary>
        /// 音声設定
        /// </summary>
        public static string Voice_Name = "";

        /// <summary>
        /// スタイルの色
        /// </summary>
        public static string STYLE_COLOR { get; set; } = Properties.Settings.Default.Color;

        /// <summary>
        /// カレントファイル
        /// </summary>
        [XmlIgnore]
        public static string FullFileName { get; set; } = null;

        /// <summary>
        /// 最近使ったファイル保存
        /// </summary>
        public static List<string> TextFiles { get; set; } = new List<string>();
    }
}
