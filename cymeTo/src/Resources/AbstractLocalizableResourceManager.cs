namespace cymeTo.Resources
{
    using System;
    using System.Collections.Concurrent;
    using System.ComponentModel;
    using System.IO;
    using System.Resources;
    using System.Text;

    /// ------------------------------------------------------------
    /// <summary>
    /// The abstract base class for localization resource manager.
    /// </summary>
    public abstract class AbstractLocalizableResourceManager : INotifyPropertyChanged
    {
        #region declarations
        /// ------------------------------------------------------------
        /// <summary>
        /// The instance of the resource manager used by this
        /// abstract resource manager.
        /// </summary>
        private ResourceManager resourceMan;

        /// ------------------------------------------------------------
        /// <summary>
        /// The reference to an instance of 
        /// <see cref="AbstractLocalizableResourceManager.ObjectResourceManager"/>.
        /// </summary>
        private ObjectResourceManager objectResourceManager;
        #endregion

        #region events
        /// ------------------------------------------------------------
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// ------------------------------------------------------------
        /// <summary>
        /// Fires the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">
        /// Indicates the name of the property that is indicated as changed.
        /// </param>
        public void OnPropertyChanged(string propertyName)
        {
            // With no subscribers nothing is raised. Before any binding attaches, a culture change
            // has no effect.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region properties
        /// ------------------------------------------------------------
        /// <summary>
        /// Gets the instance of the resource manager used by this
        /// abstract resource manager.
        /// </summary>
        public ResourceManager ResourceManager
        {
            get
            {
                // A null manager passed to the constructor is accepted there and only fails here,
                // on the first lookup.
                if (this.resourceMan == null)
                {
                    throw new Exception("ResourceManager is null.");
                }
                return this.resourceMan;
            }
            // Private, so the manager can only be set by the constructor.
            private set
            {
                this.resourceMan = value;
            }
        }

        /// ------------------------------------------------------------
        /// <summary>
        /// The object resource manager.
        /// </summary>
        public ObjectResourceManager ObjectResources
        {
            get
            {
                if (this.objectResourceManager == null)
                {
                    // Created on first access and then reused. It holds this instance rather than
                    // a copy of its manager, so its lookups always follow the current culture.
                    this.objectResourceManager =
                        new ObjectResourceManager(this);
                }
                return this.objectResourceManager;
            }
        }
        #endregion

        #region constructors and destructors
        /// ------------------------------------------------------------
        /// <summary>
        /// The resource manager.
        /// </summary>
        /// <param name="resourceManager">
        /// The instance of <see cref="ResourceManager"/> managed by this
        /// abstract instance.
        /// </param>
        public AbstractLocalizableResourceManager(ResourceManager resourceManager)
        {
            // Assign the specified resource manager to the <see cref="ResourceManager"/>
            // property.
            this.ResourceManager = resourceManager;

            // Add the delegate for the localization resource culture event.
            LocalizableResourceCulture.CultureChanged +=
                new System.EventHandler(
                    LocalizableResourceCulture_CultureChanged);
        }
        #endregion

        #region event handler

        /// <summary>
        /// Raised through the static CultureChanged event, so every instance created so far
        /// refreshes when the language switches.
        /// </summary>
        void LocalizableResourceCulture_CultureChanged(object sender,
            EventArgs e)
        {
            // WPF treats "Item[]" as the name of the indexer, so raising it makes every binding to
            // this[key] read its key again under the new culture.
            this.OnPropertyChanged("Item[]");
        }
        #endregion

        #region indexer
        /// ------------------------------------------------------------
        /// <summary>
        /// The indexer to access the properties of the
        /// <see cref="AbstractLocalizableResourceManager.ResourceManager"/>.
        /// </summary>
        /// <param name="key">
        /// Indicates the name of the key to access the resource.
        /// </param>
        /// <returns>
        /// The found resource in the ResourceManager based on the specified
        /// key name.
        /// </returns>
        public virtual string this[string key]
        {
            get
            {
                // The culture is read on each call rather than stored, so the first lookup after a
                // switch already uses the new language. A missing key gives null, not an
                // exception.
                return this.ResourceManager.GetString(key,
                    LocalizableResourceCulture.Culture);
            }
        }
        #endregion

        #region public methods
        /// ------------------------------------------------------------
        /// <summary>
        /// Gets a string resource defined in the resource manager.
        /// </summary>
        /// <param name="key">
        /// Indicates the name of the key to access the resource.
        /// </param>
        /// <returns>
        /// The found string resource.
        /// </returns>
        public string GetString(string key)
        {
            // Same lookup as the indexer. Code can call this directly, while bindings use the
            // indexer so that they are refreshed.
            return this.ResourceManager.GetString(key,
                LocalizableResourceCulture.Culture);
        }

        /// ------------------------------------------------------------
        /// <summary>
        /// Gets an object resource defined in the resource manager.
        /// </summary>
        /// <param name="key">
        /// Indicates the name of the key to access the resource.
        /// </param>
        /// <returns>
        /// The found resource in the ResourceManager based on the specified
        /// key name.
        /// </returns>
        public object GetObject(string key)
        {
            // Returns the resource as stored, for example an image, and returns null when the key
            // is missing. Callers must cast the result themselves.
            return this.ResourceManager.GetObject(key,
                LocalizableResourceCulture.Culture);
        }

        /// ------------------------------------------------------------
        /// <summary>
        /// Gets an unmanaged memory stream resource defined in the resource 
        /// manager.
        /// </summary>
        /// <param name="key">
        /// Indicates the name of the key to access the resource.
        /// </param>
        /// <returns>
        /// The found stream resource.
        /// </returns>
        public UnmanagedMemoryStream GetStream(string key)
        {
            // ResourceManager returns null for a missing key and throws when the resource exists
            // but is not a stream.
            return this.ResourceManager.GetStream(key,
                LocalizableResourceCulture.Culture);
        }
        #endregion

        #region nested classes
        /// ------------------------------------------------------------
        /// <summary>
        /// The nested class for resource manager to manage the
        /// <see cref="object"/> resources.
        /// </summary>
        public class ObjectResourceManager
        {
            #region declarations
            /// ------------------------------------------------------------
            /// <summary>
            /// The reference to an instance of 
            /// <see cref="AbstractLocalizableResourceManager"/>.
            /// </summary>
            private AbstractLocalizableResourceManager resourceManager;
            #endregion

            #region constructors and destructors
            public ObjectResourceManager(AbstractLocalizableResourceManager resourceManager)
            {
                // Stored as given. The indexer dereferences it on every lookup.
                this.resourceManager = resourceManager;
            }
            #endregion

            #region indexer
            /// ------------------------------------------------------------
            /// <summary>
            /// Accesses the <see cref="object"/> resource based on the
            /// specified key.
            /// </summary>
            /// <param name="key">
            /// Indicates the name of the key to access the resource.
            /// </param>
            /// <returns>
            /// The object resource.
            /// </returns>
            public object this[string key]
            {
                get
                {
                    // Goes through the ResourceManager property, so it throws the same exception
                    // as the outer lookups when no manager was given.
                    return this.resourceManager.
                        ResourceManager.GetObject(key,
                        LocalizableResourceCulture.Culture);
                }
            }
            #endregion
        }
        #endregion
    }
}
