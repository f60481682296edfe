/*
 * Supplies the view icons as frozen WPF bitmaps, each read from an embedded resource or else from
 * a file beside the assembly, and keeps them in a case-insensitive cache. The indexer checks the
 * cache under a lock and calls Load only on a miss. A null result is cached as well, so a missing
 * icon is searched for once.
 */
namespace EcViewResources
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Media.Imaging;

    using EcResources;
    using EcResources.Language;

    /// <summary>
    /// Singleton that hands out the icons of the views by file name ("append.png"). An icon comes
    /// from the embedded resource "EcResources.Icons.&lt;name&gt;", else from the file
    /// Icons\&lt;name&gt; beside this assembly; an icon found in neither gives null. Each icon is
    /// read once.
    /// </summary>
    public class EcIconManager
    {
        #region Static Fields

        private static EcIconManager _instance;

        #endregion

        #region Fields

        /// <summary>
        /// Keys ignore case, so "Append.png" and "append.png" share one entry.
        /// </summary>
        private readonly Dictionary<string, BitmapImage> _icons = new Dictionary<string, BitmapImage>(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Public Properties

        public static EcIconManager Instance
        {
            get { return _instance ?? (_instance = new EcIconManager()); }
        }

        public BitmapImage this[string name]
        {
            get
            {
                // A null or empty name is answered without touching the cache.
                if (string.IsNullOrEmpty(name))
                    return null;
                lock (this._icons)
                {
                    BitmapImage icon;
                    if (!this._icons.TryGetValue(name, out icon))
                    {
                        icon = Load(name);
                        this._icons[name] = icon;
                    }
                    return icon;
                }
            }
        }

        #endregion

        #region Methods

        private static BitmapImage Load(string name)
        {
            Stream stream = EcResourcesHelper.GetEmbeddedResourceStream("Icons", name);
            if (stream == null)
            {
                string file = Path.Combine(EcLanguageManager.StartDirectory, "Icons", name);
                if (!File.Exists(file))
                    return null;
                stream = File.OpenRead(file);
            }
            using (stream)
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole stream inside EndInit, so the stream can be disposed
                // when the using block ends.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                // A frozen bitmap is read-only and can be used from any thread, which lets every
                // caller share the cached instance.
                image.Freeze();
                return image;
            }
        }

        #endregion
    }
}
