/*
 * Rewrites two add-in manifests so that every command and application entry loads a library from
 * the folder this executable runs from. It then copies them into the per-version add-in folders
 * under ProgramData: one manifest goes to 2015 to 2017, and a separate manifest with its own
 * library goes to 2014. Next, four near-identical regions each handle one version's per-user
 * KeyboardShortcuts.xml. If that file exists, three ShortcutItem entries are appended unless any
 * of them is already present; if it does not exist, a default copy shipped beside the tool is
 * placed there. Every step sits in a try block with an empty catch, so a failure is silent and
 * ends only the block it occurs in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Autodesk.RevitAddIns;
namespace CopyFile
{
    /// <summary>
    /// Has no fields, and each region of Main recomputes its own paths from the executing assembly,
    /// so the regions share nothing except the files they write.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Runs the manifest region first, then the shortcut regions for 2014, 2015, 2016 and 2017
        /// in that order. Each region catches its own exceptions, so a missing version folder or an
        /// unreadable file in one region does not stop the later ones, and the process exits
        /// normally either way.
        /// </summary>
        static void Main(string[] args)
        {
            #region 使用了不需要加载的ICommand菜单2017以下check dll动态加载
            // This try covers both manifests, so an exception while loading or saving the first
            // manifest also skips all of the 2014 manifest work further down; the individual
            // copies catch their own errors and do not end it.
            try
            {
                //将程序目录下的.addin文件
                Assembly _Assembly = Assembly.GetExecutingAssembly();
                // Cuts the path at its last backslash to get the folder, e.g. D:\Tool\CopyFile.exe
                // gives D:\Tool; a path with no backslash makes LastIndexOf return -1, and Remove
                // then throws into the outer catch.
                string dir = _Assembly.Location.Remove(_Assembly.Location.LastIndexOf("\\"));
                string _textSourceAdd = dir + "\\ElbeTor.addin";

                // Reads the manifest from the program folder; a missing or malformed file makes
                // this call throw, and nothing in this region is changed.
                RevitAddInManifest _manifest = AddInManifestUtility.GetRevitAddInManifest(_textSourceAdd);//ElbeTor  addin


                foreach (RevitAddInCommand command in _manifest.AddInCommands)
                {
                    // Each command entry is pointed at the library in the same folder as this
                    // tool, whatever path the manifest held before, so the manifest follows the
                    // tool wherever it was installed.
                    command.Assembly = dir + "\\LoadCanInsertedFamily.dll";
                }

                foreach (RevitAddInApplication application in _manifest.AddInApplications)
                {
                    // Application entries get the same absolute path, so every command and
                    // application in this manifest loads the same library.
                    application.Assembly= dir + "\\LoadCanInsertedFamily.dll";
                }
                 
                // Writes the edited entries back to the manifest file in the program folder; this
                // must happen before the copies below, because they copy that file from disk
                // rather than the in-memory manifest.
                _manifest.Save();

                //复制相关Addin配置文件，用于2018以下版本自动更新
                try
                {
                    // Overwrites any manifest already there for this version; each copy has its
                    // own empty catch, so a version whose add-ins folder does not exist is skipped
                    // and the next copy still runs.
                    File.Copy(_textSourceAdd, "C:\\ProgramData\\Autodesk\\Revit\\Addins\\2015\\ElbeTor.addin", true);
                }
                catch { }
                try
                {
                    File.Copy(_textSourceAdd, "C:\\ProgramData\\Autodesk\\Revit\\Addins\\2016\\ElbeTor.addin", true);
                }
                catch { }

                try
                {
                    File.Copy(_textSourceAdd, "C:\\ProgramData\\Autodesk\\Revit\\Addins\\2017\\ElbeTor.addin", true);
                }
                catch { }

                // 2014：
                string _textSourceAdd_2014 = dir + "\\ElbeTor_2014.addin";

                // The 2014 manifest is a separate file whose entries are pointed at a separate
                // 2014 library, so the two manifests never share a library path.
                RevitAddInManifest _manifest_2014 = AddInManifestUtility.GetRevitAddInManifest(_textSourceAdd_2014);//ElbeTor  addin


                foreach (RevitAddInCommand command in _manifest_2014.AddInCommands)
                {
                    command.Assembly = dir + "\\LoadCanInsertedFamily_2014.dll";
                }

                foreach (RevitAddInApplication application in _manifest_2014.AddInApplications)
                {
                    application.Assembly = dir + "\\LoadCanInsertedFamily_2014.dll";
                }

                _manifest_2014.Save();
                //复制相关Addin配置文件，用于2018以下版本自动更新

                try
                {
                    // Only the 2014 folder receives this manifest; the 2015 to 2017 folders got
                    // the other one above.
                    File.Copy(_textSourceAdd_2014, "C:\\ProgramData\\Autodesk\\Revit\\Addins\\2014\\ElbeTor.addin", true);
                }
                catch { }
            }
            catch { }
            #endregion

            #region 使用了不需要加载的ICommand快捷键2014
            // The four shortcut regions differ only in the version segment of the user path, so
            // any change to the entries, key sequences or checks must be made in all four to keep
            // them consistent.
            try
            {
                //打开test软件是否已初始化
                bool _bool = false;

                Assembly _Assembly = Assembly.GetExecutingAssembly();
                //路径获取
                string dir = _Assembly.Location.Remove(_Assembly.Location.LastIndexOf("\\"));
                // Default shortcut file shipped beside the tool, used only when the user has no
                // shortcut file for this version yet.
                string textName = dir + "\\KeyboardShortcuts.xml";
                // ApplicationData is the current user's roaming profile folder, so only the
                // account running the tool is affected.
                string _textSource = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Autodesk\\Revit\\Autodesk Revit 2014\\KeyboardShortcuts.xml";





                #region C:\Users\Administrator\AppData\Roaming\Autodesk\Revit\Autodesk Revit 2014\KeyboardShortcuts.xml

                // An existing file is edited in place so that the user's own shortcuts are kept; a
                // missing one is filled by the default copy in the else branch.
                if (File.Exists(_textSource))
                {
                    #region  将相关快捷键插入程序自动初始化的快捷键配置文件IO读写
                    XmlDocument xmldoc = new XmlDocument();
                    // With no resolver, loading does not fetch any DTD or external entity that the
                    // file refers to, so the load depends only on the file itself.
                    xmldoc.XmlResolver = null;
                    xmldoc.Load(_textSource);
                    // SelectSingleNode returns null when the root element is not named Shortcuts,
                    // and reading ChildNodes then throws, which leaves the file untouched.
                    XmlNodeList xml = xmldoc.SelectSingleNode("Shortcuts").ChildNodes;
                    foreach (XmlNode item in xml)
                    {
                        // The cast throws for a child that is not an element, such as a comment,
                        // which ends the region without saving; whitespace between elements is
                        // dropped at load because PreserveWhitespace defaults to false.
                        XmlElement xe = (XmlElement)item;
                        // A match on any one of the three command names counts as already
                        // installed, so running the tool again adds nothing; with only one or two
                        // of them present, none of the others are added either.
                        if (xe.GetAttribute("CommandName") == "云族库" || xe.GetAttribute("CommandName") == "我的收藏" || xe.GetAttribute("CommandName") == "云信息")
                        {
                            _bool = true;
                            break;
                        }
                    }

                    if (_bool == false)
                    {
                        //快捷键插入子节点到upgrade
                        #region 云族库快捷键
                        XmlElement xeShortcutItemQ = xmldoc.CreateElement("ShortcutItem");
                        xeShortcutItemQ.SetAttribute("CommandName", "云族库");
                        xeShortcutItemQ.SetAttribute("CommandId", "CustomCtrl_%CustomCtrl_%毕马汇族助手%毕马汇BIM构件库%云族库");
                        // The three entries get the key sequences QQ, QW and QE in turn; each
                        // command name appears both in CommandName and as the last segment of its
                        // CommandId.
                        xeShortcutItemQ.SetAttribute("Shortcuts", "QQ");
                        xeShortcutItemQ.SetAttribute("Paths", "毕马汇族助手>毕马汇BIM构件库");
                        #endregion
                        #region 我的收藏快捷键
                        XmlElement xeShortcutItem = xmldoc.CreateElement("ShortcutItem");
                        xeShortcutItem.SetAttribute("CommandName", "我的收藏");
                        xeShortcutItem.SetAttribute("CommandId", "CustomCtrl_%CustomCtrl_%毕马汇族助手%毕马汇BIM构件库%我的收藏");
                        xeShortcutItem.SetAttribute("Shortcuts", "QW");
                        xeShortcutItem.SetAttribute("Paths", "毕马汇族助手>毕马汇BIM构件库");
                        #endregion
                        #region 云信息快捷键
                        XmlElement xeShortcutItemE = xmldoc.CreateElement("ShortcutItem");
                        xeShortcutItemE.SetAttribute("CommandName", "云信息");
                        xeShortcutItemE.SetAttribute("CommandId", "CustomCtrl_%CustomCtrl_%毕马汇族助手%毕马汇BIM构件库%云信息");
                        xeShortcutItemE.SetAttribute("Shortcuts", "QE");
                        xeShortcutItemE.SetAttribute("Paths", "毕马汇族助手>毕马汇BIM构件库");
                        #endregion

                        // New entries go at the end of the root element, after the user's existing
                        // shortcuts, in the order QQ, QW, QE.
                        xmldoc.DocumentElement.AppendChild(xeShortcutItemQ);
                        xmldoc.DocumentElement.AppendChild(xeShortcutItem);
                        xmldoc.DocumentElement.AppendChild(xeShortcutItemE);
                        // Saving to the same path overwrites the user's file; nothing is written
                        // when a match was found or when any earlier step threw.
                        xmldoc.Save(_textSource);
                    }
                        #endregion


                }
                else
                {
                    // Reached only when the user file is missing; if the version's folder under
                    // the profile does not exist either, the copy throws and the catch ends the
                    // region.
                    File.Copy(textName, _textSource, true);
                }
                #endregion
            }
            catch { }
            #endregion
            #region 使用了不需要加载的ICommand快捷键2015
            // Same steps as the 2014 region, for the 2015 shortcut file; the flag and paths are
            // declared inside the try, so nothing carries over from the previous region.
            try
            {
                //打开test软件是否已初始化
                bool _bool = false;

                Assembly _Assembly = Assembly.GetExecutingAssembly();
                //路径获取
                string dir = _Assembly.Location.Remove(_Assembly.Location.LastIndexOf("\\"));
                string textName = dir + "\\KeyboardShortcuts.xml";
                // Only this version segment differs from the other shortcut regions.
                string _textSource = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Autodesk\\Revit\\Autodesk Revit 2015\\KeyboardShortcuts.xml";





                #region C:\Users\Administrator\AppData\Roaming\Autodesk\Revit\Autodesk Revit 2015\KeyboardShortcuts.xml

                if (File.Exists(_textSource))
                {
                    #region  将相关快捷键插入程序自动初始化的快捷键配置文件IO读写
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.XmlResolver = null;
                    // Load throws on a file that is not well-formed XML, and the region then ends
                    // without changing it.
                    xmldoc.Load(_textSource);
                    XmlNodeList xml = xmldoc.SelectSingleNode("Shortcuts").ChildNodes;
                    foreach (XmlNode item in xml)
                    {
                        XmlElement xe = (XmlElement)item;
                        // The same three names are checked in every region, and the first match
                        // stops the scan.
                        if (xe.GetAttribute("CommandName") == "云族库" || xe.GetAttribute("CommandName") == "我的收藏" || xe.GetAttribute("CommandName") == "云信息")
                        {
                            _bool = true;
                            break;
                        }
                    }

                    // Reached with the flag still false only after every child was scanned without
                    // a match, since the loop breaks on the first one.
                    if (_bool == false)
                    {
                        //快捷键插入子节点到upgrade
                        #region 云族库快捷键
                        XmlElement xeShortcutItemQ = xmldoc.CreateElement("ShortcutItem");
                        xeShortcutItemQ.SetAttribute("CommandName", "云族库");
                        xeShortcutItemQ.SetAttribute("CommandId", "CustomCtrl_%CustomCtrl_%毕马汇族助手%毕马汇BIM构件库%云族库");
                        xeShortcutItemQ.SetAttribute("Shortcuts", "QQ");
                        xeShortcutItemQ.SetAttribute("Paths", "毕马汇族助手>毕马汇BIM构件库");
                        #endregion
                        #region 我的收藏快捷键
                        XmlElement xeShortcutItem = xmldoc.CreateElement("ShortcutItem");
                        xeShortcutItem.SetAttribute("CommandName", "我的收藏");
                        xeShortcutItem.SetAttribute("CommandId", "CustomCtrl_%CustomCtrl_%毕马汇族助手%毕马汇BIM构件库%我的收藏");
                        xeShortcutItem.SetAttribute("Shortcuts", "QW");
                        xeShortcutItem.SetAttribute("Paths", "毕马汇族助手>毕马汇BIM构件库");
                        #endregion
                        #region 云信息快捷键
                        XmlElement xeShortcutItemE = xmldoc.CreateElement("ShortcutItem");
                        xeShortcutItemE.SetAttribute("CommandName", "云信息");
                        xeShortcutItemE.SetAttribute("CommandId", "CustomCtrl_%CustomCtrl_%毕马汇族助手%毕马汇BIM构件库%云信息");
                        xeShortcutItemE.SetAttribute("Shortcuts", "QE");
                        xeShortcutItemE.SetAttribute("Paths", "毕马汇族助手>毕马汇BIM构件库");
                        #endregion

                        xmldoc.DocumentElement.AppendChild(xeShortcutItemQ);
                        xmldoc.DocumentElement.AppendChild(xeShortcutItem);
                        xmldoc.DocumentElement.AppendChild(xeShortcutItemE);
                        xmldoc.Save(_textSource);
                    }
                        #endregion


                }
                else
                {
                    // Every version receives the same default file, so each version that had no
                    // shortcut file starts from identical shortcuts.
                    File.Copy(textName, _textSource, true);
                }
                #endregion

            }
            catch { }
            #endregion
            #region 使用了不需要加载的ICommand快捷键2016
            // 2016 region; it runs even when the 2014 or 2015 regions failed.
            try
            {
                //打开test软件是否已初始化
                bool _bool = false;

                Assembly _Assembly = Assembly.GetExecutingAssembly();
                //路径获取
                string dir = _Assembly.Location.Remove(_Assembly.Location.LastIndexOf("\\"));
                string textName = dir + "\\KeyboardShortcuts.xml";
                // ApplicationData is read again here rather than reused, because each region keeps
                // its variables inside its own try.
                string _textSource = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Autodesk\\Revit\\Autodesk Revit 2016\\KeyboardShortcuts.xml";





                #region C:\Users\Administrator\AppData\Roaming\Autodesk\Revit\Autodesk Revit 2016\KeyboardShortcuts.xml

                if (File.Exists(_textSource))
                {
                    #region  将相关快捷键插入程序自动初始化的快捷键配置文件IO读写
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.XmlResolver = null;
                    xmldoc.Load(_textSource);
                    // As in the other regions, the root must be named Shortcuts, or this throws
                    // before anything is written.
                    XmlNodeList xml = xmldoc.SelectSingleNode("Shortcuts").ChildNodes;
                    foreach (XmlNode item in xml)
                    {
                        XmlElement xe = (XmlElement)item;
                        if (xe.GetAttribute("CommandName") == "云族库" || xe.GetAttribute("CommandName") == "我的收藏" || xe.GetAttribute("CommandName") == "云信息")
                        {
                            _bool = true;
                            break;
                        }
                    }

                    // Three fresh elements are built each time, so a second file never shares
                    // nodes with the first.
                    if (_bool == false)
                    {
                        //快捷键插入子节点到upgrade
                        #region 云族库快捷键
                        XmlElement xeShortcutItemQ = xmldoc.CreateElement("ShortcutItem");
                        xeShortcutItemQ.SetAttribute("CommandName", "云族库");
                        xeShortcutItemQ.SetAttribute("CommandId", "CustomCtrl_%CustomCtrl_%毕马汇族助手%毕马汇BIM构件库%云族库");
                        xeShortcutItemQ.SetAttribute("Shortcuts", "QQ");
                        xeShortcutItemQ.SetAttribute("Paths", "毕马汇族助手>毕马汇BIM构件库");
                        #endregion
                        #region 我的收藏快捷键
                        XmlElement xeShortcutItem = xmldoc.CreateElement("ShortcutItem");
                        xeShortcutItem.SetAttribute("CommandName", "我的收藏");
                        xeShortcutItem.SetAttribute("CommandId", "CustomCtrl_%CustomCtrl_%毕马汇族助手%毕马汇BIM构件库%我的收藏");
                        xeShortcutItem.SetAttribute("Shortcuts", "QW");
                        xeShortcutItem.SetAttribute("Paths", "毕马汇族助手>毕马汇BIM构件库");
                        #endregion
                        #region 云信息快捷键
                        XmlElement xeShortcutItemE = xmldoc.CreateElement("ShortcutItem");
                        xeShortcutItemE.SetAttribute("CommandName", "云信息");
                        xeShortcutItemE.SetAttribute("CommandId", "CustomCtrl_%CustomCtrl_%毕马汇族助手%毕马汇BIM构件库%云信息");
                        xeShortcutItemE.SetAttribute("Shortcuts", "QE");
                        xeShortcutItemE.SetAttribute("Paths", "毕马汇族助手>毕马汇BIM构件库");
                        #endregion

                        xmldoc.DocumentElement.AppendChild(xeShortcutItemQ);
                        xmldoc.DocumentElement.AppendChild(xeShortcutItem);
                        xmldoc.DocumentElement.AppendChild(xeShortcutItemE);
                        // The file is rewritten only in this branch; the user's file is left
                        // untouched when any of the three names was already found.
                        xmldoc.Save(_textSource);
                    }
                        #endregion


                }
                else
                {
                    File.Copy(textName, _textSource, true);
                }
                #endregion
            }
            catch { }
            #endregion
            #region 使用了不需要加载的ICommand快捷键2017
            // 2017 region, the last step of Main; when it finishes or fails, the program ends
            // without any output.
            try
            {
                //打开test软件是否已初始化
                bool _bool = false;

                Assembly _Assembly = Assembly.GetExecutingAssembly();
                //路径获取
                string dir = _Assembly.Location.Remove(_Assembly.Location.LastIndexOf("\\"));
                string textName = dir + "\\KeyboardShortcuts.xml";
                // The 2017 user file path, built the same way as the other three.
                string _textSource = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Autodesk\\Revit\\Autodesk Revit 2017\\KeyboardShortcuts.xml";





                #region C:\Users\Administrator\AppData\Roaming\Autodesk\Revit\Autodesk Revit 2017\KeyboardShortcuts.xml

                if (File.Exists(_textSource))
                {
                    #region  将相关快捷键插入程序自动初始化的快捷键配置文件IO读写
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.XmlResolver = null;
                    xmldoc.Load(_textSource);
                    XmlNodeList xml = xmldoc.SelectSingleNode("Shortcuts").ChildNodes;
                    foreach (XmlNode item in xml)
                    {
                        XmlElement xe = (XmlElement)item;
                        // Attribute comparison is exact and case-sensitive, so an entry whose
                        // CommandName differs in any character is not treated as a match.
                        if (xe.GetAttribute("CommandName") == "云族库" || xe.GetAttribute("CommandName") == "我的收藏" || xe.GetAttribute("CommandName") == "云信息")
                        {
                            _bool = true;
                            break;
                        }
                    }

                    if (_bool == false)
                    {
                        //快捷键插入子节点到upgrade
                        #region 云族库快捷键
                        XmlElement xeShortcutItemQ = xmldoc.CreateElement("ShortcutItem");
                        xeShortcutItemQ.SetAttribute("CommandName", "云族库");
                        xeShortcutItemQ.SetAttribute("CommandId", "CustomCtrl_%CustomCtrl_%毕马汇族助手%毕马汇BIM构件库%云族库");
                        xeShortcutItemQ.SetAttribute("Shortcuts", "QQ");
                        xeShortcutItemQ.SetAttribute("Paths", "毕马汇族助手>毕马汇BIM构件库");
                        #endregion
                        #region 我的收藏快捷键
                        XmlElement xeShortcutItem = xmldoc.CreateElement("ShortcutItem");
                        xeShortcutItem.SetAttribute("CommandName", "我的收藏");
                        xeShortcutItem.SetAttribute("CommandId", "CustomCtrl_%CustomCtrl_%毕马汇族助手%毕马汇BIM构件库%我的收藏");
                        xeShortcutItem.SetAttribute("Shortcuts", "QW");
                        xeShortcutItem.SetAttribute("Paths", "毕马汇族助手>毕马汇BIM构件库");
                        #endregion
                        #region 云信息快捷键
                        XmlElement xeShortcutItemE = xmldoc.CreateElement("ShortcutItem");
                        xeShortcutItemE.SetAttribute("CommandName", "云信息");
                        xeShortcutItemE.SetAttribute("CommandId", "CustomCtrl_%CustomCtrl_%毕马汇族助手%毕马汇BIM构件库%云信息");
                        xeShortcutItemE.SetAttribute("Shortcuts", "QE");
                        xeShortcutItemE.SetAttribute("Paths", "毕马汇族助手>毕马汇BIM构件库");
                        #endregion

                        // All three are appended to the same root element, which is the Shortcuts
                        // node selected above when the root carries that name.
                        xmldoc.DocumentElement.AppendChild(xeShortcutItemQ);
                        xmldoc.DocumentElement.AppendChild(xeShortcutItem);
                        xmldoc.DocumentElement.AppendChild(xeShortcutItemE);
                        xmldoc.Save(_textSource);
                    }
                        #endregion


                }
                else
                {
                    // The else branch copies the default file without looking at its contents, so
                    // it is placed as-is with whatever entries it holds.
                    File.Copy(textName, _textSource, true);
                }
                #endregion
            }
            catch { }
            #endregion
        }

        //快捷键方法
        public XmlElement addxmlchild(XmlDocument xroot, XmlNode XEparent, string id)
        {
            // Creates an element with an ID attribute set to the given string, appends it as the
            // last child of XEparent and returns it for further edits; xroot must be the document
            // that owns XEparent, because AppendChild throws for a node created by a different
            // document.
            XmlElement xeOne = xroot.CreateElement("笔记");
            xeOne.SetAttribute("ID", id);
            XEparent.AppendChild(xeOne);    //向keyboardShortcuts节点添加一个子节点
            return xeOne;
        }
    }
}
