/*
 * Wraps System.Speech synthesis for the main window. It lists installed voices in the voice combo
 * box, reads the selection, or the whole document when nothing is selected, aloud, and can record
 * the same text to a WAV file. TextSpeak creates a new synthesizer in a field for each run, and
 * SpeakPause and SpeakStop act on that field, so they must run only after TextSpeak. SpeechMain
 * ensures this through hasSpeak. Volume and rate are stored by SynthesVolume and SynthesRate and
 * applied when the next synthesizer is set up.
 */
using System;
using System.Collections.Generic;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Win32;

namespace TextYomerun
{
    /// <summary>
    /// The static instance is built when the class is first used, and its MW field reads
    /// Application.Current.MainWindow at that moment. The first use must therefore come after the
    /// main window is set.
    /// </summary>
    internal class SpeechPart
    {
        // インスタンス
        private static SpeechPart _instance = new SpeechPart();

        // speaking 発声
        public static bool hasSpeak = false;

        // SpeechSynthesizer
        private SpeechSynthesizer Synthesizer;

        // リストボックス　InstalledVoices
        public List<VoiceInfo> VList { get; private set; } = new List<VoiceInfo>();

        // スライダー
        private int SpeakVol, SpeakRate;

        // 親Window
        private readonly MainWindow MW = (MainWindow)Application.Current.MainWindow;

        // インスタンス
        public static SpeechPart GetInstance => _instance;

        // Private SpeechPart class
        private SpeechPart() { }

        /// <summary>
        /// 音声リスト取得
        /// </summary>
        public void GetVoices()
        {
            using (SpeechSynthesizer sp = new SpeechSynthesizer())
            {
                // インストールされている合成音声の取得
                foreach (var v in sp.GetInstalledVoices())
                {
                    // Voices are appended and VList is never cleared, so a second call to
                    // GetVoices lists each voice twice.
                    VList.Add(new VoiceInfo { Name = v.VoiceInfo.Name, Description = v.VoiceInfo.Description, Gender = v.VoiceInfo.Gender.ToString() });
                }
            }

            // UC2
            MW.UC2.CBoxVSel.ItemsSource = VList;
            // Selection is cleared first, then SelectedValuePath "Name" matches the saved
            // Voice_Name against each entry's Name. With no match the index stays -1, and
            // SpeechMain.CanStart keeps Start disabled.
            MW.UC2.CBoxVSel.SelectedIndex = -1;

            try { MW.UC2.CBoxVSel.SelectedValuePath = "Name"; MW.UC2.CBoxVSel.SelectedValue = TYcfg.Voice_Name; }
            catch (Exception ex) { MessageBox.Show(ex.Message, "elected Value - Voice", MessageBoxButton.OK, MessageBoxImage.Warning); }
        }

        /// <summary>
        /// 音声を発声するメソッド
        /// </summary>
        public void TextSpeak()
        {
            string SpeakText = "";
            // The combo box's Text is passed to SelectVoice as the voice name and saved to
            // TYcfg.Voice_Name before speaking.
            string voiceName = MW.UC2.CBoxVSel.Text;
            TYcfg.Voice_Name = MW.UC2.CBoxVSel.Text;

            string selText = MW.RTB1.Selection.Text;
            if (string.IsNullOrEmpty(selText))
            {
                TextRange tr = null;
                try
                {
                    tr = new TextRange(MW.RTB1.Document.ContentStart, MW.RTB1.Document.ContentEnd);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "RichTextBox - Document", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                SpeakText = tr.Text;
            }
            else { SpeakText = selText; }

            //コントロール設定
            MW.MenuSpeech.IsEnabled = false;
            MW.MenuPause.IsEnabled = true;
            MW.MenuStop.IsEnabled = true;

            MW.UC2.BTN2.IsEnabled = false;
            MW.UC2.BTN3.IsEnabled = true;
            MW.UC2.BTN4.IsEnabled = true;

            //発声するクラスをインスタンス化
            Synthesizer = new SpeechSynthesizer();

            //発声が完了した時のイベント
            // Attached before the calls below: after the catch has disposed the synthesizer, adding
            // a handler would throw ObjectDisposedException.
            Synthesizer.SpeakCompleted += (s, arg) => SpeakDone();

            try
            {
                // If a call here throws, SpeakCompleted is never raised, so the catch runs its
                // handler itself to dispose the synthesizer and restore the controls and hasSpeak.
                Synthesizer.SelectVoice(voiceName);     // 音声の変更
                // SpeechSynthesizer accepts Volume 0 to 100 and Rate -10 to 10 and throws for
                // values outside those ranges. The catch below handles that like any other start
                // failure.
                Synthesizer.Volume = SpeakVol;          //音量の設定
                Synthesizer.Rate = SpeakRate;           //レートの設定
                // SpeakAsync returns at once, and SpeakCompleted fires when the background speech
                // ends.
                Synthesizer.SpeakAsync(SpeakText);      //発声の開始（非同期で）
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Speak - Text", MessageBoxButton.OK, MessageBoxImage.Asterisk); SpeakDone(); }

            // SpeakDone reads the Synthesizer field, not a captured copy, so it disposes whichever
            // synthesizer the field holds when it runs.
            void SpeakDone()
            {
                //リソースの破棄
                Synthesizer.Dispose();

                //コントロール設定
                MW.MenuSpeech.IsEnabled = true;
                MW.MenuPause.IsEnabled = false;
                MW.MenuStop.IsEnabled = false;

                MW.UC2.BTN2.IsEnabled = true;
                MW.UC2.BTN3.IsEnabled = false;
                MW.UC2.BTN4.IsEnabled = false;
                // Clearing hasSpeak lets SpeechMain.Start begin a new run and makes Pause and Stop
                // do nothing again.
                hasSpeak = false;
            }
            MW.RTB1.Focus();
        }

        /// <summary>
        /// ポーズ
        /// </summary>
        public void SpeakPause()
        {
            // Pause and resume toggle on the synthesizer's current State, so one command serves
            // both. Yellow text marks the paused state, and the normal colour is black for the
            // None style and white for any other.
            if (Synthesizer.State == SynthesizerState.Paused)
            {
                Synthesizer.Resume();
                MW.MenuPause.Foreground = Brushes.Black;
                MW.UC2.BTN3.Foreground = TYcfg.STYLE_COLOR == "None" ? Brushes.Black : Brushes.White;
            }
            else
            {
                Synthesizer.Pause();
                MW.MenuPause.Foreground = Brushes.Yellow;
                MW.UC2.BTN3.Foreground = Brushes.Yellow;
            }
        }

        /// <summary>
        /// ストップ
        /// </summary>
        public void SpeakStop()
        {
            //発声停止
            Synthesizer.SpeakAsyncCancelAll();
            // コントロールの色変え
            MW.MenuPause.Foreground = Brushes.Black;
            // Cancelling resets the pause colour here. The controls and hasSpeak are reset by the
            // SpeakCompleted handler that TextSpeak attached, not by this method.
            MW.UC2.BTN3.Foreground = TYcfg.STYLE_COLOR == "None" ? Brushes.Black : Brushes.White;
            MW.RTB1.Focus();
        }


        /// <summary>
        /// 音声ファイル保存
        /// </summary>
        public void SaveVoice()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog()
            {
                FileName = "無題",
                Filter = "Wave Files(*.wav)|*.wav|All(*.*)|*"
            };

            string spText = "";
            string selText = MW.RTB1.Selection.Text;
            // The text is chosen before the dialog opens, using the same
            // selection-or-whole-document rule as TextSpeak.
            if (string.IsNullOrEmpty(selText))
            {
                TextRange tr = null;
                try
                {
                    tr = new TextRange(MW.RTB1.Document.ContentStart, MW.RTB1.Document.ContentEnd);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "RichTextBox - Document", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                spText = tr.Text;
            }
            else { spText = selText; }

            if (saveFileDialog.ShowDialog() == true)
            {
                //ファイル設定
                // The recording has a synthesizer of its own, so speech running through the field
                // is left alone.
                SpeechSynthesizer waveSynthesizer = new SpeechSynthesizer();
                try
                {
                    // SetOutputToWaveFile sends the audio to the chosen file instead of the
                    // speakers. A failure here or in SelectVoice disposes this synthesizer and
                    // returns before the status bar changes.
                    waveSynthesizer.SetOutputToWaveFile(saveFileDialog.FileName);

                    string voiceName = MW.UC2.CBoxVSel.Text;
                    waveSynthesizer.SelectVoice(voiceName);     // 音声の変更
                    waveSynthesizer.Volume = SpeakVol;          //音量の設定
                    waveSynthesizer.Rate = SpeakRate;           //レートの設定
                    waveSynthesizer.SpeakAsync(spText);      //発声の開始（非同期で）
                }
                catch (Exception ex) { MessageBox.Show(ex.Message, "Save Wave File", MessageBoxButton.OK, MessageBoxImage.Warning); waveSynthesizer.Dispose(); return; }

                //コントロール設定
                MW.STBarItem3.Text = string.Format(" 作成中 : {0}", saveFileDialog.FileName);

                // The taskbar shows indeterminate progress until SpeakCompleted clears it together
                // with the status text.
                MW.taskBarItemInfo1.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;

                //発声が完了した時のイベント
                waveSynthesizer.SpeakCompleted += (s, e) =>
                {
                    //発声停止
                    waveSynthesizer.SpeakAsyncCancelAll();

                    //リソースの破棄
                    waveSynthesizer.Dispose();

                    MW.STBarItem3.Text = "";

                    MW.taskBarItemInfo1.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
                    MW.RTB1.Focus();
                };
            }
        }

        public void SynthesVolume(int vol)
        {
            // The value is only stored here. A synthesizer that is already speaking keeps its
            // volume, and the new value applies from the next TextSpeak or SaveVoice.
            SpeakVol = vol;
            TYcfg.Set_Vol = vol;
        }

        public void SynthesRate(int rate)
        {
            // As with volume, the rate applies only from the next run on.
            SpeakRate = rate;
            TYcfg.Set_Rate = rate;
        }
    }
}
