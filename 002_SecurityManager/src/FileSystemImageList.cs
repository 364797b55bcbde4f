using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TriggerManager2;

namespace SecurityManager
{
    /// <summary>
    ///     Class to return the ImageList used to hold the the icons associated with
    ///     aspects of the file system.  The class caches as many icons as possible.
    /// </summary>
    internal class FileSystemImageList
    {
        // Folder icons
        public const int FolderClosedIconIndex = 0;
        public const int FolderOpenIconIndex = 1;

        // File and generic icons
        public const int FileGenericIconIndex = 2;


        // Cache icon indexes for each file type so we don't create each
        // icon more than once.
        private System.Collections.Hashtable extensionIconIndex;

        // This is the actual .NET ImageLists that you can use in a ListView
        // control.
        private ImageList smallImageList;
        private ImageList largeImageList;

        /// <summary>
        ///     Returns a FileSystemImageList object.  Use this to
        ///     fetch out the ImageLists.
        /// </summary>
        public FileSystemImageList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order fixes the index constants: closed folder lands at 0, open folder at 1 and the
        /// generic icon at 2. Reordering these calls breaks FolderClosedIconIndex,
        /// FolderOpenIconIndex and FileGenericIconIndex.
        /// </summary>
        private void InitializeComponent()
        {
            // Create the ImageList objects for the icons - we need separate
            // small and large images list.
            smallImageList = new ImageList();
            smallImageList.ColorDepth = ColorDepth.Depth8Bit;
            smallImageList.ImageSize = new Size(16, 16);
            smallImageList.TransparentColor = Color.Transparent;
            largeImageList = new ImageList();
            largeImageList.ColorDepth = ColorDepth.Depth8Bit;
            largeImageList.ImageSize = new Size(32, 32);
            largeImageList.TransparentColor = Color.Transparent;

            // Create a new Hashtable to store file extension icon indexes
            // for performance reasons
            extensionIconIndex = new System.Collections.Hashtable();

            // Get the folder and file icons from the shell, and
            // put them into the lists
            AddFolderIcon(0);
            AddFolderIcon(Shell32.SHGFI_OPENICON);
            // Add the two folder icons
            AddFileIcon(null); // Add a generic icon
        }

        /// <summary>
        ///     Returns the icon index in the list for a particular
        ///     filename.  Use this method to get the icon associated
        ///     with a particular file.
        /// </summary>
        /// <param name="filename">Filename to get icon index for</param>
        /// <returns>Icon index in list for icon</returns>
        public int get_FileIconIndex(string filename)
        {
            // First, we need to get the extension of the file
            int i = filename.LastIndexOf('.');
            // A null filename throws before this point. A name without a dot gets the generic
            // icon.
            if (i > -1)
            {
                // The key keeps the dot, so "report.txt" gives ".txt". Hashtable compares keys
                // case-sensitively, so ".TXT" and ".txt" each get their own entry and icon.
                string ext = filename.Substring(i);

                // Then we look up the icon in our HashTable, and return it
                if (!extensionIconIndex.ContainsKey(ext))
                    return AddFileIcon(ext); // Extension is not found, add new icon for this extension
                else
                    return (int) extensionIconIndex[ext];
            }

            // If we get here, we don't have a file extension, so just return the generic
            // icon
            return FileGenericIconIndex;
        }

        /// <summary>
        ///     Returns an ImageList of the small icons.  These are the
        ///     icons for each folder and file, 16x16 in size.  Use this
        ///     ImageList in a ListView control.
        /// </summary>
        public ImageList SmallImageList
        {
            get => smallImageList;
        }

        /// <summary>
        ///     Returns an ImageList of the large icons.  These are the
        ///     icons for each folder and file, 32x32 in size.  Use this
        ///     ImageList in a ListView control.
        /// </summary>
        public ImageList LargeImageList
        {
            get => largeImageList;
        }

        /// <summary>
        ///     Extracts the folder icons from the shell, and
        ///     adds it to our ImageLists.
        /// </summary>
        private void AddFolderIcon(uint flags)
        {
            Shell32.SHFILEINFO shinfo = new Shell32.SHFILEINFO();

            // Set the flags so that the call to SHGetFileInfo returns
            // the large icon.
            flags = flags | Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES | Shell32.SHGFI_LARGEICON;

            // Call the Shell32.SHGetFileInfo function to extract the icon for
            // a folder.  No path is needed since only the directory attribute
            // is used to pick the icon.
            Shell32.SHGetFileInfo(null, Shell32.FILE_ATTRIBUTE_DIRECTORY, ref shinfo,
                (uint) Marshal.SizeOf(shinfo), flags);

            // Get .NET to create a new Icon object for us from the handle to
            // the icon that is returned from the call to Shell32.SHGetFileInfo 
            // function.
            Icon ic = Icon.FromHandle(shinfo.hIcon);

            // Add the icon onto the end of the ImageList
            largeImageList.Images.Add(ic);

            // Release resources associated with the icon
            User32.DestroyIcon(shinfo.hIcon);

            // Now call the method to get the small icon
            flags = (flags & ~Shell32.SHGFI_LARGEICON) | Shell32.SHGFI_SMALLICON;
            // The same shinfo is reused. Only the size flag changes, so the small icon matches the
            // large one added above.
            Shell32.SHGetFileInfo(null, Shell32.FILE_ATTRIBUTE_DIRECTORY, ref shinfo,
                (uint) Marshal.SizeOf(shinfo), flags);
            ic = Icon.FromHandle(shinfo.hIcon);
            smallImageList.Images.Add(ic);
            // Icon.FromHandle does not own the handle, so the handle is destroyed here, only after
            // the list has taken the image.
            User32.DestroyIcon(shinfo.hIcon);
        }

        /// <summary>
        ///     Extracts a file icon from the file system, adds it to our
        ///     ImageLists, and adds an entry for them to the ExtensionIconIndex
        ///     hashtable.
        /// </summary>
        /// <param name="name">File to extract icon from</param>
        /// <returns>Index of icon in image list</returns>
        private int AddFileIcon(string name)
        {
            Shell32.SHFILEINFO shinfo = new Shell32.SHFILEINFO();

            // Get the large icon for the indicated file name.  SHGFI_USEFILEATTRIBUTES
            // makes the shell pick the icon from the name alone, without touching the disk.
            Shell32.SHGetFileInfo(name, Shell32.FILE_ATTRIBUTE_NORMAL, ref shinfo,
                (uint) Marshal.SizeOf(shinfo), Shell32.SHGFI_USEFILEATTRIBUTES | Shell32.SHGFI_ICON);


            Icon ic = Icon.FromHandle(shinfo.hIcon);
            largeImageList.Images.Add(ic);
            User32.DestroyIcon(shinfo.hIcon);

            // Now we repeat the same process but for the small icon
            shinfo = new Shell32.SHFILEINFO();
            Shell32.SHGetFileInfo(name, Shell32.FILE_ATTRIBUTE_NORMAL, ref shinfo,
                (uint) Marshal.SizeOf(shinfo), Shell32.SHGFI_USEFILEATTRIBUTES | Shell32.SHGFI_ICON | Shell32.SHGFI_SMALLICON);

            ic = Icon.FromHandle(shinfo.hIcon);
            smallImageList.Images.Add(ic);
            User32.DestroyIcon(shinfo.hIcon);

            // Each call appends exactly one image to each list, so the last small index is also
            // the matching large index.
            if (name != null)
            {
                // Store the icon index in our file-extension-to-icon-index hash table
                int index = smallImageList.Images.Count - 1;
                // Hashtable.Add throws on an existing key, so callers must check ContainsKey
                // first, as get_FileIconIndex does.
                extensionIconIndex.Add(name, index);
                return index;
            }
            else
            {
                // Only the constructor passes null. Another null call would still append images to
                // both lists, yet return index 2.
                return FileGenericIconIndex;
            }
        }
    }
}
