/*
 * Supplies matching 16x16 and 32x32 image lists of shell icons, so a view can show a folder or
 * file icon by a single index. The constructor fills indexes 0 to 2 with the closed folder, open
 * folder and generic file icons. get_FileIconIndex then maps a file name to its extension's icon,
 * asking the shell for it once through AddFileIcon and caching the index in extensionIconIndex.
 * Every add puts one image into each list, so an index is valid in both.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections;
using System.Windows.Forms;
using TriggerManager2;

namespace TriggerManager {
    /// <summary>
    /// Holds a small and a large image list populated with the shell icons
    /// for folders and for file types by extension.
    /// </summary>
    internal class FileSystemImageList
    {
        /// <summary>
        /// These values hold only because InitializeComponent adds the three icons in exactly this
        /// order.
        /// </summary>
        public const int FolderClosedIconIndex = 0;
        public const int FolderOpenIconIndex = 1;
        public const int FileGenericIconIndex = 2;

        /// <summary>
        /// Maps an extension, dot included and compared case-sensitively, to its index in both
        /// lists; for example ".txt" and ".TXT" get separate entries.
        /// </summary>
        private Hashtable extensionIconIndex;

        private ImageList smallImageList;
        private ImageList largeImageList;
        
        public FileSystemImageList() {
            InitializeComponent ();
        }

        void InitializeComponent ()
        {
            smallImageList = new System.Windows.Forms.ImageList();

            smallImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            smallImageList.ImageSize = new System.Drawing.Size(16, 16);
            smallImageList.TransparentColor = System.Drawing.Color.Transparent;

            largeImageList = new System.Windows.Forms.ImageList();

            largeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            largeImageList.ImageSize = new System.Drawing.Size(32, 32);
            largeImageList.TransparentColor = System.Drawing.Color.Transparent;

            extensionIconIndex = new Hashtable ();

            // They get added in this order so that the indexes match the images.
            AddFolderIcon (0);
            AddFolderIcon (Shell32.SHGFI_OPENICON);
            AddFileIcon (null);
        }

        public ImageList SmallImageList {
            get {
                return smallImageList;
            }
        }

        public ImageList LargeImageList {
            get {
                return largeImageList;
            }
        }

        /// <summary>
        /// Gets the generic folder icon without touching the disk: the null path plus
        /// SHGFI_USEFILEATTRIBUTES make the shell go by FILE_ATTRIBUTE_DIRECTORY alone. Passing 0
        /// gives the closed icon, SHGFI_OPENICON the open one.
        /// </summary>
        void AddFolderIcon ( uint flags) {
            flags |= Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;
            Shell32.SHFILEINFO info = new Shell32.SHFILEINFO();

            Shell32.SHGetFileInfo(null, Shell32.FILE_ATTRIBUTE_DIRECTORY, ref info,
                (uint) Marshal.SizeOf(info), flags | Shell32.SHGFI_LARGEICON);

            Icon folderIcon = System.Drawing.Icon.FromHandle(info.hIcon);
            largeImageList.Images.Add(folderIcon);
            // The handle from SHGetFileInfo is released only after the icon has been added, as
            // Icon.FromHandle does not take ownership of it.
            User32.DestroyIcon(info.hIcon);

            Shell32.SHGetFileInfo(null, Shell32.FILE_ATTRIBUTE_DIRECTORY, ref info,
                (uint) Marshal.SizeOf(info), flags | Shell32.SHGFI_SMALLICON);

            folderIcon = System.Drawing.Icon.FromHandle(info.hIcon);
            smallImageList.Images.Add(folderIcon);
            User32.DestroyIcon(info.hIcon);
        }

        // name may be null to add a generic file icon.
        int AddFileIcon (string name) {
            Shell32.SHFILEINFO info = new Shell32.SHFILEINFO();

            Shell32.SHGetFileInfo(name, Shell32.FILE_ATTRIBUTE_NORMAL, ref info,
                (uint) Marshal.SizeOf(info), Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES | Shell32.SHGFI_LARGEICON);

            Icon fileIcon = System.Drawing.Icon.FromHandle(info.hIcon);
            largeImageList.Images.Add(fileIcon);
            User32.DestroyIcon(info.hIcon);

            info = new Shell32.SHFILEINFO();
            Shell32.SHGetFileInfo(name, Shell32.FILE_ATTRIBUTE_NORMAL, ref info,
                (uint) Marshal.SizeOf(info), Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES | Shell32.SHGFI_SMALLICON);

            fileIcon = System.Drawing.Icon.FromHandle(info.hIcon);
            smallImageList.Images.Add(fileIcon);
            User32.DestroyIcon(info.hIcon);

            // A null name is never cached; its icon lands at FileGenericIconIndex only because it
            // is the third icon added at startup.
            if (name == null) {
                return FileGenericIconIndex;
            } else {
                // The new image is the last in the small list, and since both lists grow together,
                // the same index holds in the large one.
                int index = smallImageList.Images.Count - 1;
                extensionIconIndex.Add (name, index);

                return index;
            }
        }

        public int get_FileIconIndex (string filename) {
            // Only the part after the last dot counts: "a.tar.gz" gives ".gz", while a name with
            // no dot, such as "README", gets the generic icon. A null filename throws here.
            int dotIndex = filename.LastIndexOf ('.');
            if (dotIndex > -1) {
                string extension = filename.Substring (dotIndex);
                if (! extensionIconIndex.ContainsKey (extension))
                {
                    return AddFileIcon (extension);
                }
                else
                {
                    return (int) extensionIconIndex [extension];
                }
            } else {
                return FileGenericIconIndex;
            }
        }
    }
}
