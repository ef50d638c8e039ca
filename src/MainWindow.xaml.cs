/*
 * Builds the main window: applies the style colour from TYcfg, makes a TYMain the data context and
 * hooks it to the window's load and close, and routes the standard New, Open, Save, Save As,
 * Close, Delete and Help commands to a TYMenu; two click handlers switch the UI culture.
 */
using System.Windows;
using System.Windows.Input;

namespace TextYomerun
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // The colour saved at the last close.
            SelectBrush.Current.ChangeStyleColor(TYcfg.STYLE_COLOR);

            // TYMain and TYMenu read Application.Current.MainWindow, which is this window only
            // once the Window base constructor has run.
            TYMain tyMain = new TYMain();
            DataContext = tyMain;
            // Loaded fires after the window's content is laid out, so MWLoad runs against a ready
            // window.
            Loaded += delegate { tyMain.MWLoad(); };
            // Closing passes CancelEventArgs, so MWClose can stop the close.
            Closing += tyMain.MWClose;

            TYMenu tyMenu = new TYMenu();
            // Each CanX handler decides whether the controls and shortcuts bound to that command
            // are enabled.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.New, tyMenu.New, tyMenu.CanNew));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, tyMenu.Open, tyMenu.CanOpen));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, tyMenu.Save, tyMenu.CanSave));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, tyMenu.SaveAs, tyMenu.CanSaveAs));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, tyMenu.Close, tyMenu.CanClose));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, tyMenu.Delete, tyMenu.CanDelete));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, tyMenu.Help, tyMenu.CanHelp));
        }

        private void Japanese_Click(object sender, RoutedEventArgs e)
        {
            ResourceService.Current.ChangeCulture("ja-JP");
        }

        private void English_Click(object sender, RoutedEventArgs e)
        {
            ResourceService.Current.ChangeCulture("en-US");
        }
    }
}
