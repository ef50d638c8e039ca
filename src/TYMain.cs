/*
 * Drives the main window of a text reader. At load it restores the saved voice, volume, rate and
 * recent-file list from application settings, and it wires drag-and-drop, file-list selection and
 * text-change events. It also exposes commands for saving speech, picking a colour style, showing
 * version details and clearing the list. Files are loaded through AddFile, which keeps
 * TYcfg.TextFiles ordered most recent first, capped at 20, and updates TYcfg.FullFileName and the
 * combo box. State is shared through static members of TYcfg and RTBPart, notably
 * RTBPart.IsModified, which makes the actions that would discard edited text ask first. TYMenu
 * handles the routed menu commands on the same shared state, and MWClose writes the settings back.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using PluseAssist;
using TextYomerun.Properties;

namespace TextYomerun
{
    public class TYMain
    {

        /// <summary>
        /// Read when the instance is constructed, so TYMain and TYMenu must be created after the
        /// application's main window has been assigned.
        /// </summary>
        MainWindow MW = (MainWindow)Application.Current.MainWindow;
        /// <summary>
        /// Used for loading files; IsModified and CaseSaveAs are read through the type, so those
        /// flags are shared with every other RTBPart user.
        /// </summary>
        readonly RTBPart rtbPart = new RTBPart();

        public TYMain() { }

        #region トップレベル

        /// <summary>ウィンドウ起動時</summary>
        public void MWLoad()
        {
            StartUp();
        }

        #endregion

        #region 起動時処理

        /// <summary>
        /// 起動時の準備
        /// </summary>
        public void StartUp()
        {
            // args[0] = Execute App.
            string[] args = Environment.GetCommandLineArgs();
            // args[0] is the executable path, so CurDir becomes the program folder; TYMenu builds
            // the help file path from it.
            TYcfg.CurDir = Path.GetDirectoryName(args[0]);


            TYcfg.Voice_Name = Settings.Default.VoiceName;
            // Volume and rate are restored onto the UC2 sliders, while the voice name is kept in
            // TYcfg.
            MW.UC2.SldVol.Value = Settings.Default.SetVol;
            MW.UC2.SldRate.Value = Settings.Default.SetRate;

            // File List to cbox1
            if (Settings.Default.FilesList != null)
            {
                // Saved paths that no longer exist are dropped while the list is rebuilt, so a
                // moved or deleted file leaves the recent list on the next start.
                for (int i = 0; i < Settings.Default.FilesList.Count; i++)
                {
                    if (File.Exists(Settings.Default.FilesList[i]))
                    {
                        TYcfg.TextFiles.Add(Settings.Default.FilesList[i]);
                    }
                }
            }


            // If there is an execution argument
            // Only the first argument is used. A path that does not exist is ignored without a
            // message.
            if (args.Length > 1)
            {
                string argFile = args[1];
                if (File.Exists(argFile))
                {
                    // AddFile moves the path to the front of the list and loads it, so a file
                    // given on the command line is open when the window appears.
                    AddFile(argFile);
                }
            }


            //File Drag and drop
            string[] dropFile = null;
            // Decides the drag cursor. Only a single existing file is accepted; two or more files,
            // a missing path or non-file data show the no-drop effect. The paths are kept in the
            // captured local dropFile for the Drop handler below.
            MW.TYMainWind.PreviewDragOver += delegate (object s, DragEventArgs e)
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    dropFile = e.Data.GetData(DataFormats.FileDrop) as string[];
                    e.Effects = dropFile.Length > 1
                        ? DragDropEffects.None
                        : File.Exists(dropFile[0])
                            ? DragDropEffects.Copy
                            : DragDropEffects.None;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
                // Marking the event handled keeps later handlers along the route from changing the
                // effect chosen here.
                e.Handled = true;
            };

            // Drop Event Handler
            MW.TYMainWind.Drop += delegate (object s, DragEventArgs e)
            {
                // テキストがドロップ？されたとき
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    // The Drop handler reuses dropFile captured during the last drag-over instead
                    // of reading the data again.
                    e.Effects = DragDropEffects.Copy;


                    // テキストが無編集か
                    if (RTBPart.IsModified && MessageBoxResult.No ==
                        MessageBox.Show(Resources.MsgBox_Clear_TextEdited, "Text Edited", MessageBoxButton.YesNo, MessageBoxImage.Asterisk))
                    {
                        // Declining the discard prompt abandons the drop and leaves the edited
                        // text as it is.
                        return;
                    }
                    // Only the first dropped path is loaded.
                    AddFile(dropFile[0]);
                }
            };


            // cbox1 Selection Change
            MW.CBox1.SelectionChanged += delegate (object s, SelectionChangedEventArgs e)
            {
                CBoxFileSelectionChanged();
            };


            // Text Change Event
            MW.RTB1.TextChanged += delegate (object s, TextChangedEventArgs e)
            {
                // Any change to the editor sets the shared flag that the discard prompts in this
                // file check.
                RTBPart.IsModified = true;
            };




            //Voice List for Combo Box
            SpeechPart.GetInstance.GetVoices();


            MW.RTB1.Focus();

        }

        #endregion

        #region コマンド

        /// <summary>音声ファイルへ保存</summary>
        public ICommand SaveWav
        {
            get
            {
                // Built once and cached in _saveWav. Execution also needs the Save Voice menu item
                // to be enabled, and CanExecute needs text that is not only whitespace.
                return _saveWav ?? (_saveWav = new RelayCommand(delegate ()
                {
                    if (!MW.MenuSaveVoice.IsEnabled) { return; }
                    SpeechPart.GetInstance.SaveVoice();
                },
                delegate ()
                {
                    TextRange t = new TextRange(MW.RTB1.Document.ContentStart, MW.RTB1.Document.ContentEnd);
                    return (!string.IsNullOrWhiteSpace(t.Text));
                }));
            }
        }
        private ICommand _saveWav;

        public ICommand ColorSelect
        {
            get
            {
                return _colorSelect
               ?? (_colorSelect = new RelayCommand<string>(
                                             delegate (string param)
                                             {
                                                 // param is the style name handed to SelectBrush.
                                                 SelectBrush.Current.ChangeStyleColor(param);
                                                 // While MenuPause's foreground is yellow, BTN3 keeps
                                                 // its colour; otherwise it turns black for the
                                                 // "None" style and white for any other.
                                                 if (MW.MenuPause.Foreground != Brushes.Yellow)
                                                 {
                                                     MW.UC2.BTN3.Foreground = TYcfg.STYLE_COLOR == "None" ? Brushes.Black : Brushes.White;
                                                 }
                                                 MW.RTB1.Focus();
                                             },
                                             delegate (string param) { return true; }));
            }
        }
        private ICommand _colorSelect;


        /// <summary>バージョン情報</summary>
        public ICommand VerInfo
        {
            get
            {
                return _verInfo ?? (_verInfo = new RelayCommand(delegate ()
                {
                    // Collects the title, assembly version and location, OS version and bitness,
                    // process bitness, current culture, machine name and user name into one text
                    // for a message box.
                    StringBuilder VerStrB = new StringBuilder();
                    Assembly thisExe = Assembly.GetExecutingAssembly();
                    VerStrB.Append(Resources.VerInfo_AppTitle + Environment.NewLine
                                 + "Version : " + thisExe.GetName().Version + Environment.NewLine + "\r\n");
                    
                    VerStrB.Append(Resources.VerInfo_Location + thisExe.Location + Environment.NewLine + Environment.NewLine);

                    // osの装置
                    VerStrB.Append("OS : " + Environment.OSVersion + " / ");

                    // osのbit数
                    if (Environment.Is64BitOperatingSystem) { VerStrB.Append("64bit OS / "); }
                    else { VerStrB.Append("32bit OS / "); }

                    //プロセスのbit数が表示
                    if (Environment.Is64BitProcess) { VerStrB.Append("64bit Process" + Environment.NewLine); }
                    else { VerStrB.Append("32bit Process" + Environment.NewLine); }

                    VerStrB.Append(Resources.VerInfo_CurrentCulture + Thread.CurrentThread.CurrentCulture.DisplayName + Environment.NewLine);
                    VerStrB.Append(Resources.VerInfo_MachineName + Environment.MachineName + Environment.NewLine);
                    VerStrB.Append(Resources.VerInfo_UserName + Environment.UserName + Environment.NewLine);
                    MessageBox.Show(VerStrB.ToString(), "Text Yomerun - Version");
                    MW.RTB1.Focus();
                },
                    delegate () { return true; }));
            }
        }
        private ICommand _verInfo;



        //File List Selection Changed
        public void CBoxFileSelectionChanged()
        {
            // With an empty list there is nothing to load.
            if (TYcfg.TextFiles.Count == 0) { return; }

            //^未変更が無い場合
            if (TYcfg.FullFileName == TYcfg.TextFiles?[0])
            {
                if (MW.CBox1.SelectedValue?.ToString() == TYcfg.FullFileName)
                {
                    return;
                }
            }

            // While RTBPart.CaseSaveAs is set, selection changes are ignored.
            if (RTBPart.CaseSaveAs)
            {
                return;
            }

            // テキストが未変更ならそのまま処理
            // 変更しているなら一旦リストを消してから項目を追加
            if (RTBPart.IsModified && MessageBoxResult.No ==
                MessageBox.Show(Resources.MsgBox_Clear_TextEdited, "Text Edited", MessageBoxButton.YesNo, MessageBoxImage.Asterisk))
            {
                // Declining puts the selection back on the first entry, the most recent file, and
                // the editor is left untouched.
                MW.CBox1.SelectedIndex = 0;
                return;
            }

            // 項目の更新
            if (MW.CBox1.SelectedIndex == -1)
            {
                // Nothing is selected after New or after the missing-file branch of AddFile clears
                // the selection.
                return; // -1 -> nothing selected
            }

            // Loading the chosen path also moves it to the front of the list.
            AddFile(MW.CBox1.SelectedValue.ToString());
        }

        public void AddFile(string FilePath)
        {

            // ファイルが存在しない場合はリストにセットしない
            if (!File.Exists(FilePath))
            {
                // A missing file is reported and removed from the list. If the path was not in the
                // list, IndexOf gives -1 and RemoveAt throws; that is caught and shown as a second
                // message. The current file name and the selection are then cleared.
                MessageBox.Show(string.Format(Resources.MsgBox_FileExists, FilePath), "File Exists", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                try
                {
                    TYcfg.TextFiles.RemoveAt(TYcfg.TextFiles.IndexOf(FilePath));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "File Not Found - RemoveAt", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                TYcfg.FullFileName = "";

                MW.CBox1.Items.Refresh();
                MW.CBox1.SelectedIndex = -1;
                return;
            }


            // Example: with [a, b, c], opening b gives [b, a, c], and opening a new d gives [d, a,
            // b, c].
            int index = TYcfg.TextFiles.IndexOf(FilePath);   // データがあるか調べる
            if (index != -1)
            {
                TYcfg.TextFiles.RemoveAt(index);
                TYcfg.TextFiles.Insert(0, FilePath);
            }
            else { TYcfg.TextFiles.Insert(0, FilePath); }
            // Each call adds at most one entry, so removing the last item keeps the list at 20 or
            // fewer; the oldest file falls off.
            if (TYcfg.TextFiles.Count > 20) { TYcfg.TextFiles.RemoveAt(TYcfg.TextFiles.Count - 1); }

            rtbPart.FileOpen(FilePath);
            // Set before the selection changes below, so the re-entrant SelectionChanged sees a
            // match and stops.
            TYcfg.FullFileName = FilePath;


            MW.CBox1.Items.Refresh();
            MW.CBox1.SelectedIndex = 0;

            // Setting UndoLimit to 0 clears the undo history, so the loaded text cannot be undone
            // back to the previous document; -1 then restores unlimited undo.
            MW.RTB1.UndoLimit = 0;
            MW.RTB1.Focus();
            MW.RTB1.CaretPosition = MW.RTB1.Document.ContentStart;
            MW.RTB1.UndoLimit = -1;

        }

        /// <summary>ファイルリスト消去</summary>
        public ICommand FilesListDelete
        {
            get
            {
                return _filesListDelete ?? (_filesListDelete = new RelayCommand(delegate ()
                {
                    // After confirmation, the selection is cleared before the list is emptied and
                    // the current file name is forgotten; the editor text stays.
                    if (MessageBoxResult.No == MessageBox.Show(Resources.MsgBox_FilesListDelete, "Files List Delete",
                        MessageBoxButton.YesNo, MessageBoxImage.Asterisk)) { return; }
                    try
                    {
                        if (TYcfg.TextFiles.Count > 0)
                        {
                            MW.CBox1.SelectedValue = null;
                            TYcfg.TextFiles.Clear();
                            MW.CBox1.Items.Refresh();
                            TYcfg.FullFileName = "";
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "File List Clear", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                },
                delegate ()
                {
                    // Offered only while the list has a first entry that is not empty.
                    return TYcfg.TextFiles.Count > 0 && !string.IsNullOrEmpty(TYcfg.TextFiles[0]);
                }));
            }
        }
        private ICommand _filesListDelete;


        #endregion

        #region Window閉じる前

        public void MWClose(object sender, CancelEventArgs e)
        {
            // Meant for the window's Closing event. Answering No cancels closing and skips saving
            // settings; otherwise the recent list, colour style, voice, volume and rate are saved.
            if (RTBPart.IsModified && MessageBoxResult.No ==
                MessageBox.Show(Resources.MsgBox_Close_TextEdited, "Window Closing", MessageBoxButton.YesNo, MessageBoxImage.Asterisk))
            {
                e.Cancel = true;
                return;
            }

            Settings.Default.FilesList = TYcfg.TextFiles;
            Settings.Default.Color = TYcfg.STYLE_COLOR;
            Settings.Default.VoiceName = TYcfg.Voice_Name;
            Settings.Default.SetVol = TYcfg.Set_Vol;
            Settings.Default.SetRate = TYcfg.Set_Rate;
            Settings.Default.Save();
        }




        #endregion

    }



    /// <summary>
    /// Routed-command handlers for the main menu, each paired with a CanExecute check. It has its
    /// own TYMain and RTBPart instances and shares state with them through TYcfg and RTBPart's
    /// static flags.
    /// </summary>
    class TYMenu
    {
        readonly MainWindow MW = (MainWindow)Application.Current.MainWindow;
        readonly TYMain tyMain = new TYMain();
        readonly RTBPart rtbPart = new RTBPart();

        #region Menu

        /// <summary>新規作成</summary>
        public void New(object sender, ExecutedRoutedEventArgs e)
        {
            if (RTBPart.IsModified && MessageBoxResult.No ==
                MessageBox.Show(Resources.MsgBox_Clear_TextEdited, "Text Edited", MessageBoxButton.YesNo, MessageBoxImage.Asterisk))
            {
                return;
            }

            MW.RTB1.Document.Blocks.Clear();
            // Clearing the blocks raises TextChanged, which sets IsModified, so the flag is reset
            // only after the clear.
            RTBPart.IsModified = false;
            TYcfg.FullFileName = "";
            MW.RTB1.UndoLimit = 0;
            // Setting SelectedIndex to -1 raises SelectionChanged; IsModified is already false and
            // nothing is selected, so CBoxFileSelectionChanged returns without prompting or
            // loading.
            MW.CBox1.SelectedIndex = -1;
            MW.RTB1.UndoLimit = -1;

        }
        public void CanNew(object sender, CanExecuteRoutedEventArgs e)
        {
            FlowDocument doc = MW.RTB1.Document;
            TextRange tr = new TextRange(doc.ContentStart, doc.ContentEnd);
            // New is offered only while the editor holds text.
            e.CanExecute = !string.IsNullOrEmpty(tr.Text);
        }

        /// <summary>開く</summary>
        public void Open(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // テキストが無編集か
            if (RTBPart.IsModified && MessageBoxResult.No ==
                MessageBox.Show(Resources.MsgBox_Clear_TextEdited, "Text Edited", MessageBoxButton.YesNo, MessageBoxImage.Asterisk))
            {
                return;
            }

            // Offers text, RTF, XAML and all-file filters, with text selected first; AddFile does
            // the loading and list update.
            var ofd = new Microsoft.Win32.OpenFileDialog
            {
                FilterIndex = 1,
                Filter = "テキスト ファイル(.txt)|*.txt|RTF File(*.rtf)|*.rtf|XAML File(*.xaml)|*.xaml|All Files (*.*)|*.*"
            };

            bool? res = ofd.ShowDialog();

            if (res == true)
            {
                tyMain.AddFile(ofd.FileName);
                TYcfg.FullFileName = ofd.FileName;

                MW.RTB1.Focus();
            }
        }
        public void CanOpen(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>上書き保存</summary>
        public void Save(object sender, ExecutedRoutedEventArgs e)
        {
            // A document that has no file name yet is not saved by this command.
            if (string.IsNullOrEmpty(TYcfg.FullFileName)) { return; }

            // A writable file is saved in place; a read-only one goes through Save As.
            if ((File.GetAttributes(TYcfg.FullFileName) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
            {
                rtbPart.FileSave(TYcfg.FullFileName);
            }
            else
            {
                rtbPart.FileSaveAs(TYcfg.FullFileName);
            }
        }
        public void CanSave(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !string.IsNullOrEmpty(TYcfg.FullFileName);
        }

        /// <summary>名前を付けて保存</summary>
        public void SaveAs(object sender, ExecutedRoutedEventArgs e)
        {
            // Passes the current name, which is empty for a new document.
            rtbPart.FileSaveAs(TYcfg.FullFileName);
        }
        public void CanSaveAs(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>終了</summary>
        public void Close(object sender, ExecutedRoutedEventArgs e)
        {
            MW.Close();
        }
        public void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>削除</summary>
        public void Delete(object sender, ExecutedRoutedEventArgs e)
        {
            // With a selection, the selected text is removed; otherwise the single position after
            // the caret is selected and removed.
            if (MW.RTB1.Selection.Text != "")
            {
                MW.RTB1.Selection.Text = "";
            }
            else
            {
                var st = MW.RTB1.CaretPosition;
                var ed = MW.RTB1.CaretPosition.GetPositionAtOffset(1);

                MW.RTB1.Selection.Select(st, ed);
                MW.RTB1.Selection.Text = "";
            }
        }
        public void CanDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while the editor has focus and its document has at least one block.
            e.CanExecute = MW.RTB1.IsFocused && MW.RTB1.Document.Blocks.Count != 0;
        }

        /// <summary>HELPファイル</summary>
        public void Help(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens help\index.html in the program folder through the shell; if it is missing, the
            // message names the folder that was searched.
            if (File.Exists(TYcfg.CurDir + @"\help\index.html"))
            {
                try
                {
                    System.Diagnostics.Process.Start(TYcfg.CurDir + @"\help\index.html");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "HELP Files - Open", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                MessageBox.Show(Resources.MsgBox_HelpNotFound + TYcfg.CurDir, "HELP - Not Found", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        public void CanHelp(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = File.Exists(TYcfg.CurDir + @"\Help\index.html");
        }



        #endregion

    }
}
