namespace VelriMex.WPFControls.Languages
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Text;
    using System.Windows;
    using System.Windows.Markup;

    /// <summary>
    /// ContentProperty lets the key be given as element content as well as through the constructor
    /// argument.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    [ContentProperty("ResourceKey")]
    public class LanguagesExtension : MarkupExtension
    {
        /// <summary>
        /// Shared by every instance in the AppDomain; assign it to override the default lookup.
        /// </summary>
        private static ResourceManager _resourceManager = null;

        public static ResourceManager ResourceManager
        {
            get
            { // If _resourceManager is not null, return the value, else return the invoked value. 
                // Resolved lazily on first read. A null result is not cached, so the assembly
                // search runs again on every read until one is found.
                if (_resourceManager == null)
                {
                    _resourceManager = GetDefaultResourceManager();
                    return _resourceManager;
                }
                else
                    return _resourceManager;
            }
            set
            {
                _resourceManager = value;
            }
        }

        /// <summary>
        /// Initializes a new instance the <see cref="LanguagesExtension"/> class with the specified resource key.
        /// </summary>
        public LanguagesExtension(string resourceKey)
        {
            ResourceKey = resourceKey;
        }

        /// <summary>
        /// Gets or sets the resource key that is used to lookup the resource.
        /// </summary>
        public string ResourceKey
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the string format that is used to format the result of GetString.
        /// </summary>
        public string StringFormat
        {
            get;
            set;
        }

        /// <summary>
        /// When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider">A service provider helper that can provide services for the markup extension.</param>
        /// <returns>
        /// The object value to set on the property where the extension is applied.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Get the IProvideValueTarget service.
            IProvideValueTarget provideValueTarget = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            // Null is returned when the target service, the target object or a resource manager is
            // missing.
            if (provideValueTarget != null)
            {
                // Check if there is a TargetObject; in a template or a style setter it is not a dependency object.
                if (provideValueTarget.TargetObject != null)
                {
                    // GetString uses the current UI culture and returns null for a missing key;
                    // string.Format then renders that null as an empty string.
                    if (ResourceManager != null)
                    {
                        // Retrieve the culture specific string.
                        string value = ResourceManager.GetString(this.ResourceKey);

                        // Apply string format if necessary.
                        if (this.StringFormat != null)
                            value = string.Format(this.StringFormat, value);

                        return value;
                    }
                }
            }

            // Otherwise, return null.
            return null;
        }

        /// <summary>
        /// Looks for the resource base name "&lt;AssemblyName&gt;.Languages.Texts" in the
        /// application's own assembly, and returns null when none is found.
        /// </summary>
        private static ResourceManager GetDefaultResourceManager()
        {
            Assembly startupAssembly = null;

            // In the designer no application is running, so the loaded assemblies are scanned for
            // a candidate.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                var possibleDesignAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                Assembly possibleParentAssembly = null;

                foreach (var assembly in possibleDesignAssemblies)
                {
                    // GAC assemblies, names containing Microsoft or Interop, Blend, and assemblies
                    // whose company names Microsoft all belong to the framework or the designer,
                    // so they are skipped.
                    if (assembly.GlobalAssemblyCache)
                        continue;

                    string assemblyName = assembly.GetName().Name;
                    if (assemblyName.IndexOf("Microsoft", StringComparison.InvariantCultureIgnoreCase) >= 0
                        || assemblyName.IndexOf("Interop", StringComparison.InvariantCultureIgnoreCase) >= 0
                        || string.Equals(assemblyName, "Blend", StringComparison.InvariantCultureIgnoreCase))
                        continue;

                    var attribute = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false).FirstOrDefault() as AssemblyCompanyAttribute;
                    if (attribute != null && attribute.Company.IndexOf("Microsoft", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        continue;

                    // A candidate must define the type "<AssemblyName>.Languages.Texts".
                    if (assembly.GetType(assemblyName + ".Languages.Texts", false) != null)
                    {
                        // An executable whose "<AssemblyName>.App" derives from Application wins
                        // at once; the first library candidate is kept only as a fallback.
                        if (assembly.EntryPoint != null)
                        {
                            var appType = assembly.GetType(assemblyName + ".App", false);
                            if (appType != null && typeof(Application).IsAssignableFrom(appType))
                            {
                                startupAssembly = assembly;
                                break;
                            }
                        }
                        else
                        {
                            if (possibleParentAssembly == null)
                            {
                                possibleParentAssembly = assembly;
                            }
                        }
                    }
                }

                if (startupAssembly == null)
                {
                    startupAssembly = possibleParentAssembly;
                }
            }
            else
            {
                // A plain Application instance comes from the framework assembly, so only a
                // derived App type identifies the application's assembly; otherwise the entry
                // assembly is used.
                if (Application.Current != null && Application.Current.GetType() != typeof(Application))
                    startupAssembly = Application.Current.GetType().Assembly;
                else
                    startupAssembly = Assembly.GetEntryAssembly();
            }

            if (startupAssembly != null)
            {
                try
                {
                    var resourceManager = new ResourceManager(startupAssembly.GetName().Name + ".Languages.Texts", startupAssembly);
                    // Loading the invariant set now makes a missing resource throw here. Null is
                    // then returned instead of a manager that would fail on every lookup.
                    resourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
                    return resourceManager;
                }
                catch (MissingManifestResourceException) { }
            }
            return null;
        }
    }
}
