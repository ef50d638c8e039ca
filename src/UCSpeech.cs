/*
 * Speech control panel that, on construction, sets a new SpeechMain as its data context and binds
 * the media Play, Pause and Stop commands to SpeechMain's handlers and their CanExecute checks.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace TextYomerun
{
    /// <summary>
    /// UCSpeech.xaml の相互作用ロジック
    /// </summary>
    public partial class UCSpeech : UserControl
    {
        public UCSpeech()
        {
            InitializeComponent();
            StartUp();
        }


        private void StartUp()
        {
            SpeechMain SM = new SpeechMain();
            // The sliders bind to SpeechMain's SpeechVol and SpeechRate.
            DataContext = SM;

            // 音声 のコマンド登録
            CommandBindings.Add(new CommandBinding(MediaCommands.Play, SM.Start, SM.CanStart));
            CommandBindings.Add(new CommandBinding(MediaCommands.Pause, SM.Pause, SM.CanPause));
            CommandBindings.Add(new CommandBinding(MediaCommands.Stop, SM.Stop, SM.CanStop));
        }


    }

}
