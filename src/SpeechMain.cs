/*
 * Supplies the Execute and CanExecute handlers for the start, pause and stop speech commands, plus
 * volume and rate properties, and passes each to the SpeechPart singleton. Start, Pause and Stop
 * go through the static SpeechPart.hasSpeak flag, which stays true from Start until the speech
 * completes. Volume and rate changes are stored in SpeechPart and TYcfg and take effect on the
 * next speech.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace TextYomerun
{
    /// <summary>
    /// 部品テンプレート
    /// </summary>
    internal class SpeechMain
    {
        private int _speechVol, _speechRate;

        // 親Window
        private readonly MainWindow MW = (MainWindow)Application.Current.MainWindow;

        public SpeechMain()
        {
        }

        public void Start(object sender, ExecutedRoutedEventArgs e)
        {
            // hasSpeak blocks starting a second speech while one is running; it is set first, so a
            // start that fails inside TextSpeak can clear it again, as SpeakCompleted does.
            if (!SpeechPart.hasSpeak)
            {
                SpeechPart.hasSpeak = true;
                SpeechPart.GetInstance.TextSpeak();
            }
        }
        public void CanStart(object sender, CanExecuteRoutedEventArgs e)
        {
            RichTextBox rtb = MW.RTB1;
            TextRange tr = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
            // Start is enabled only when the document has non-whitespace text and a voice is
            // selected. SelectedIndex stays -1 when GetVoices found no match for the saved voice.
            e.CanExecute = !(string.IsNullOrWhiteSpace(tr.Text) || MW.UC2.CBoxVSel.SelectedIndex == -1);
        }
        public void Pause(object sender, ExecutedRoutedEventArgs e) 
        {
            // SpeechPart's synthesizer field is created only by TextSpeak, and pause and stop are
            // always enabled. This guard keeps them from acting when no speech is running.
            if (SpeechPart.hasSpeak)
            {
                SpeechPart.GetInstance.SpeakPause();
            }
        }
        public void CanPause(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public void Stop(object sender, ExecutedRoutedEventArgs e) 
        {
            if (SpeechPart.hasSpeak)
            {
                SpeechPart.GetInstance.SpeakStop();
            }
        }
        public void CanStop(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public int SpeechVol
        {
            get =>
                 _speechVol;
            set
            {
                // Equal values return early. Both fields start at 0, as do SpeechPart's stored
                // values, so an initial 0 needs no forwarding.
                if (_speechVol == value)
                { return; }

                _speechVol = value;
                SpeechPart.GetInstance.SynthesVolume(_speechVol);
                TYcfg.Set_Vol = _speechVol;
            }
        }

        public int SpeechRate
        {
            get =>
                 _speechRate;
            set
            {
                if (_speechRate == value)
                { return; }

                _speechRate = value;
                SpeechPart.GetInstance.SynthesRate(_speechRate);
                TYcfg.Set_Rate = _speechRate;
            }
        }
    }
}
