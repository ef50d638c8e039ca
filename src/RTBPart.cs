/*
 * Loads and saves the contents of the main window's rich text box as RTF, XAML package or plain
 * text, choosing the format from the file extension. Plain-text files are decoded by trying
 * several code pages and keeping the decoding whose UTF-8 form is shortest. The winning encoding
 * goes into the static encoding field, which Save As later writes text with. Each successful open
 * or save clears the static IsModified flag, while failures show a message box and return early
 * with it unchanged. Save As also moves the chosen path to the front of the recent-files list in
 * TYcfg, capped at 20 entries.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using Microsoft.Win32;

namespace TextYomerun
{
    internal class RTBPart
    {
        // 親Window
        private readonly MainWindow MW = (MainWindow)Application.Current.MainWindow;

        //　文字コード取得用
        public static Encoding encoding = Encoding.UTF8;

        // 一時保存定義
        public static bool CaseSaveAs = false;
        // テキスト変更のブール値
        public static bool IsModified = false;

        /// <summary>
        /// Field initializers run when this constructor is called, including the cast of
        /// Application.Current.MainWindow. An instance made before the main window is set therefore
        /// holds a null MW, and every method that touches RTB1 would throw.
        /// </summary>
        public RTBPart()
        {

        }

        /// <summary>
        /// テキスト・Rtf・Xamlファイルを開きます。
        /// </summary>
        /// <param name="FilePath"> ファイルの絶対パス </param>
        public void FileOpen(string FilePath)
        {
            // The extension is upper-cased before matching, so "notes.Rtf" and "notes.RTF" both
            // take the RTF branch. Any other extension, or none at all, is read as plain text.
            switch (System.IO.Path.GetExtension(FilePath).ToUpper())
            {
                case ".RTF":
                    // Rtf
                    try
                    {
                        using (FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                        {
                            // The range runs from ContentStart to ContentEnd, so Load replaces
                            // everything in the box rather than inserting at the caret; if CanLoad
                            // refuses the format, the method returns before IsModified is touched.
                            TextRange tr = new TextRange(MW.RTB1.Document.ContentStart, MW.RTB1.Document.ContentEnd);
                            if (tr.CanLoad(DataFormats.Rtf))
                            {
                                tr.Load(fs, DataFormats.Rtf);
                            }
                            else { MessageBox.Show(Properties.Resources.MsgBox_UnsupportedFileFormat_Read, "Unsupported File Format", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                        }
                    }
                    catch (Exception ex) { MessageBox.Show(ex.Message + "\n - " + System.IO.Path.GetExtension(FilePath).ToUpper(), "FileStream - TextRange Load", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                    break;

                case ".XAML":
                    // Xaml
                    try
                    {
                        using (FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                        {
                            TextRange tr = new TextRange(MW.RTB1.Document.ContentStart, MW.RTB1.Document.ContentEnd);
                            if (tr.CanLoad(DataFormats.XamlPackage))
                            {
                                // Files with a .xaml extension are read in the XamlPackage format,
                                // the same one both save methods write for .XAML.
                                tr.Load(fs, DataFormats.XamlPackage);
                            }
                            else { MessageBox.Show(Properties.Resources.MsgBox_UnsupportedFileFormat_Read, "Unsupported File Format", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                        }
                    }
                    catch (Exception ex) { MessageBox.Show(ex.Message + "\n - " + System.IO.Path.GetExtension(FilePath).ToUpper(), "FileStream - TextRange Load", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                    break;

                default:
                    // ReadTextFile Class
                    try
                    {
                        // ReadTextFile shows its own error and returns null on failure, so a
                        // failed read leaves the box and the modified flag as they were.
                        string FileText = ReadTextFile(FilePath);
                        if (FileText == null) { return; }
                        FlowDocument FD = MW.RTB1.Document;
                        TextRange tr = new TextRange(FD.ContentStart, FD.ContentEnd);
                        // Setting Text replaces the whole document with the decoded string as
                        // plain, unformatted text.
                        tr.Text = FileText;
                    }
                    catch (Exception ex) { MessageBox.Show(ex.Message + "\n - " + System.IO.Path.GetExtension(FilePath).ToUpper(), "File Load - String Text", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                    break;
            }
            // This is reached only when no branch returned early, so the flag is cleared only
            // after content was actually loaded.
            IsModified = false;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="FFName"> ファイルの絶対パス </param>
        public void FileSave(string FFName)
        {
            // The upper-cased extension picks the save format. Unlike FileSaveAs, no dialog is
            // shown and FFName is written in place.
            string FExt = Path.GetExtension(FFName).ToUpper();

            FlowDocument FD = MW.RTB1.Document;
            switch (FExt)
            {
                case ".RTF":
                    try
                    {
                        using (FileStream fs = new FileStream(FFName, FileMode.Create, FileAccess.Write))
                        {
                            TextRange tr = new TextRange(FD.ContentStart, FD.ContentEnd);
                            tr.Save(fs, DataFormats.Rtf);
                        }
                    }
                    catch (Exception ex) { MessageBox.Show(ex.Message, "File Save - Rtf", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                    // A failed save returns above with the flag kept.
                    IsModified = false;
                    MW.RTB1.Focus();
                    break;
                case ".XAML":
                    try
                    {
                        using (FileStream fs = new FileStream(FFName, FileMode.Create, FileAccess.Write))
                        {
                            TextRange tr = new TextRange(FD.ContentStart, FD.ContentEnd);
                            tr.Save(fs, DataFormats.XamlPackage);
                        }
                    }
                    catch (Exception ex) { MessageBox.Show(ex.Message, "File Save - Xaml", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                    IsModified = false;
                    break;
                case ".TXT":
                    string textValue;
                    // FileMode.Create first creates or empties the file, and the using block
                    // closes that stream before File.WriteAllText opens the path again. The text
                    // is written with Encoding.UTF8, not with the detected encoding field that
                    // FileSaveAs uses.
                    try { using (FileStream fs = new FileStream(FFName, FileMode.Create)) { TextRange tr = new TextRange(FD.ContentStart, FD.ContentEnd); textValue = tr.Text; } File.WriteAllText(FFName, textValue, Encoding.UTF8); }
                    catch (Exception ex) { MessageBox.Show(ex.Message, "File Save - Txt", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                    IsModified = false;
                    MW.RTB1.Focus();
                    break;
                default:
                    // Any other extension is confirmed first, with the lower-cased extension
                    // passed as the resource's format argument. Only Yes writes plain text, so No
                    // leaves both the file and IsModified untouched.
                    if (MessageBox.Show(string.Format(Properties.Resources.MsgBox_UnsupportedFileFormat_Save, FExt.ToLower()), "File Save", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        string text;
                        try { using (FileStream fs = new FileStream(FFName, FileMode.Create)) { TextRange tr = new TextRange(FD.ContentStart, FD.ContentEnd); text = tr.Text; } File.WriteAllText(FFName, text, Encoding.UTF8); }
                        catch (Exception ex) { MessageBox.Show(ex.Message, "File Save - Text", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                        IsModified = false;
                        MW.RTB1.Focus();
                    }
                    break;
            }
        }

        /// <summary>
        /// 名前を付けて保存
        /// </summary>
        /// <param name="FFName"> ファイルの絶対パス </param>
        public void FileSaveAs(string FFName)
        {
            // A null or empty FFName gives a null proposal and a null extension, which the filter
            // choice below treats like a text file.
            string ProposalFileName = string.IsNullOrEmpty(FFName) ? null : Path.GetFileName(FFName);
            string FExt = string.IsNullOrEmpty(FFName) ? null : Path.GetExtension(ProposalFileName).ToUpper();
            SaveFileDialog sfd = new SaveFileDialog();
            // FilterIndex is 1-based and follows the order of the Filter string: 1 is text, 2 is
            // RTF, 3 is XAML and 4 is all files. For example, "memo.md" gives ".MD", which matches
            // none of the named types and selects 4.
            sfd.FilterIndex = FExt == ".RTF" ? 2 : FExt == ".XAML" ? 3 : FExt == ".TXT" ? 1 : FExt == null ? 1 /*TEXT*/ : 4;
            sfd.FileName = string.IsNullOrEmpty(ProposalFileName) ? "無題.txt" : ProposalFileName;
            sfd.Filter = "Text files (*.txt)|*.txt|Rich Text Format (*.rtf)|*.rtf|XamlPackage files (*.xaml)|*.xaml|All files (*.*)|*.*";

            if (sfd.ShowDialog() == true)
            {
                // The extension is read again from the name the user chose, so picking "a.rtf" in
                // the dialog saves RTF even when the proposal was a .txt file.
                FExt = Path.GetExtension(sfd.SafeFileName).ToUpper();

                FlowDocument FD = MW.RTB1.Document;
                switch (FExt)
                {
                    case ".RTF":
                        try
                        {
                            using (FileStream fs = new FileStream(sfd.FileName, FileMode.Create))
                            {
                                TextRange tr = new TextRange(FD.ContentStart, FD.ContentEnd);
                                tr.Save(fs, DataFormats.Rtf);
                            }
                        }
                        catch (Exception ex) { MessageBox.Show(ex.Message, "File Save As - Rtf", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                        // A failed save returns above, before the path is added to the recent list.
                        FileNameAdd(sfd.FileName);
                        break;
                    case ".XAML":
                        try
                        {
                            using (FileStream fs = new FileStream(sfd.FileName, FileMode.Create))
                            {
                                TextRange tr = new TextRange(FD.ContentStart, FD.ContentEnd);
                                tr.Save(fs, DataFormats.XamlPackage);
                            }
                        }
                        catch (Exception ex) { MessageBox.Show(ex.Message, "File Save As - Xaml", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                        FileNameAdd(sfd.FileName);
                        break;
                    default:
                        // A .TXT name falls through without a question. Any other extension must
                        // be confirmed, and No returns before anything is written.
                        if (FExt != ".TXT")
                        {
                            if (MessageBox.Show(string.Format(Properties.Resources.MsgBox_UnsupportedFileFormat_SaveAs, FExt.ToLower()), "File Save", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                            {
                                return;
                            }
                        }

                        string textValue;
                        // The create-then-close order is the same as in FileSave, but the text is
                        // written with the encoding field, so a file opened as Shift_JIS is saved
                        // back as Shift_JIS. After an RTF or XAML open, the field still holds its
                        // earlier value.
                        try { using (FileStream fs = new FileStream(sfd.FileName, FileMode.Create)) { TextRange tr = new TextRange(FD.ContentStart, FD.ContentEnd); textValue = tr.Text; } File.WriteAllText(sfd.FileName, textValue, encoding); }
                        catch (Exception ex) { MessageBox.Show(ex.Message, "File Save - Text", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                        FileNameAdd(sfd.FileName);
                        break;
                }
            }
        }

        /// <summary>
        /// ファイルの文字コードを読み取る
        /// </summary>
        private static string ReadTextFile(string path)
        {
            // The detected encoding is stored in the static field, so a later Save As reuses it;
            // a failed read leaves the field unchanged.
            string text = null;
            try { text = ReadTextFile(path, out encoding); }
            catch (Exception ex) { MessageBox.Show(ex.Message, "File Open", MessageBoxButton.OK, MessageBoxImage.Warning); }
            return text;
        }

        /// <summary>
        /// Decodes the bytes with each candidate code page and keeps the result whose UTF-8 byte
        /// count is smallest. A wrong code page tends to turn bytes into replacement text or into
        /// characters needing three UTF-8 bytes, which raises the count.
        /// </summary>
        private static string ReadTextFile(string path, out Encoding enc)
        {
            // UTF-8用のデコード混入エラー回避用のデコード
            var replacement = new DecoderReplacementFallback("�");
            Func<int, Encoding> creator = (int cp) =>
            {
                // GetEncoding returns a read-only instance whose DecoderFallback cannot be set, so
                // each one is cloned first. Invalid byte sequences then decode to the replacement
                // string given above.
                Encoding e = (Encoding)Encoding.GetEncoding(cp).Clone();
                e.DecoderFallback = replacement;
                return e;
            };

            //文字コード
            var cands = new int[] { 65001 /* UTF-8 */, 932/*Shift_JIS*/, 1200 /* UTF-16LE */, 1201 /* UTF-16BE */, 51932 /* EUC-JP */ };

            //エラーとなる文字数が最も少ないエンコードを求める
            int min_lost = int.MaxValue;
            string result = null;
            // テキストファイルを読み込む
            byte[] bytes = File.ReadAllBytes(path);
            // UTF-8 is tried first and beats the int.MaxValue start on the first pass, so enc is
            // set whenever the bytes were read.
            enc = null;

            // 回避したデコードとエンコードで再エンコードとしてエラーを起こしない文字数と文字を取得
            foreach (var candidate in cands)
            {
                Encoding target = creator(candidate);
                string ret = target.GetString(bytes);
                // An ASCII-only file of 10 bytes decodes under UTF-8 to 10 characters and counts
                // 10, and Shift_JIS also counts 10. UTF-16LE pairs the bytes into 5 characters,
                // such as U+6261 from "ab", each taking 3 UTF-8 bytes, for a count of 15. UTF-8 is
                // kept. An empty file counts 0 under every candidate and keeps UTF-8 with an empty
                // string.
                int count = Encoding.UTF8.GetByteCount(ret);
                // Strict less-than lets the earlier candidate win ties, so the array order is the
                // priority order.
                if (count < min_lost)
                {
                    min_lost = count;
                    result = ret;
                    enc = target;
                }
            }
            return result; //返却
        }

        /// <summary>
        /// ファイル保存記憶
        /// </summary>
        private void FileNameAdd(string FN)
        {
            // CaseSaveAs is true only while the list and combo box are being updated, and is
            // cleared again before focus returns to the text box.
            CaseSaveAs = true;
            // 最近使ったファイル保存
            int index = TYcfg.TextFiles.IndexOf(FN);
            // Removing an existing entry first keeps each path in the list only once. A path
            // already at index 5 moves to index 0 and the count stays the same.
            if (index != -1) { TYcfg.TextFiles.RemoveAt(index); }
            TYcfg.FullFileName = FN;
            TYcfg.TextFiles.Insert(0, FN);

            // Each call adds at most one entry, so a single removal from the end holds the list at
            // 20 and drops the oldest path.
            if (TYcfg.TextFiles.Count > 20)
            {
                TYcfg.TextFiles.RemoveAt(TYcfg.TextFiles.Count - 1);
            }

            IsModified = false;
            MW.CBox1.Items.Refresh();
            MW.CBox1.SelectedIndex = 0;
            CaseSaveAs = false;
            MW.RTB1.Focus();
        }
    }
}
