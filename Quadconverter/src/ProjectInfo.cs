/*
 * Reads identity and version metadata from an assembly through reflection. Current is one shared
 * instance built over the assembly that contains this class, and Program reads its Name and
 * FullVersion; the second constructor accepts any other assembly. Attribute-backed properties use
 * the first attribute found, and all version strings come from the assembly name's Version.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Quadconverter {
    [ExcludeFromCodeCoverage]
    class ProjectInfo {
        /// <summary>
        /// Created once, when the class is first used.
        /// </summary>
        static ProjectInfo currentProject = new ProjectInfo();

        public static ProjectInfo Current { get { return currentProject; } }

        /// <summary>
        /// Binds to the assembly that contains ProjectInfo, not to the one that calls it.
        /// </summary>
        public ProjectInfo() {
            this.assembly = Assembly.GetExecutingAssembly();
        }

        public ProjectInfo(Assembly assembly) {
            this.assembly = assembly;
        }

        /// <summary>
        /// AssemblyTitle contains short Name that's derived from entity
        /// and/or project names or a customized "Title" which user defined
        /// in .csproj file.
        /// </summary>
        public string Name {
            get { return Title; }
        }

        public string Version {
            get { return Release(2); }
        }

        public string CompleteVersion {
            get { return Release(3); }
        }

        public string FullVersion {
            get { return Release(4); }
        }

        public string Title {
            get {
                object[] allAttributes = assembly.GetCustomAttributes(typeof (AssemblyTitleAttribute), false);

                if (allAttributes.Length > 0) {
                    var titleAttribute = (AssemblyTitleAttribute)allAttributes[0];

                    // An empty title counts as unset; in that case, and when the attribute is
                    // missing, the result is the file name of the assembly's CodeBase without its
                    // extension.
                    if (!string.IsNullOrEmpty(titleAttribute.Title)) {
                        return titleAttribute.Title;
                    }
                }

                // Title hasn't been set by user ...
                return Path.GetFileNameWithoutExtension(assembly.CodeBase);
            }
        }

        /// <summary>
        /// Returns a human-friendly string version of this assembly in the
        /// type of [Major.Minor.Build.Revision]. In order to achieve a result
        /// different from defaults Major, Minor, Build and Revision decimals
        /// specify a few integral number between 0 and 4 (including both).
        /// </summary>
        public string Release(int fields) {
            // Clamps the field count to 0..4: -1 becomes 0, which gives an empty string, and 7
            // becomes 4.
            var newFields = fields < 0 ? 0 : fields > 4 ? 4 : fields;

            return assembly.GetName().Version.ToString(newFields);
        }

        public int Revision {
            get { return assembly.GetName().Version.Revision; }
        }

        public Version AssemblyVersion {
            get { return assembly.GetName().Version; }
        }

        public string CustomVersion {
            get {
                var assemblyName = assembly.GetName();
                return string.Format("{0}.{1}.{2:D4}{3:D2}",
                                           assemblyName.Version.Major,
                                           assemblyName.Version.Minor,
                                           assemblyName.Version.Build,
                                           assemblyName.Version.Revision);
            }
        }

        public string InfoVersion {
            get {
                object[] allAttributes = assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);

                // Without the attribute, the two-field Version is returned instead.
                if (allAttributes.Length <= 0) {
                    return Version;
                }

                var versionAttribute = (AssemblyInformationalVersionAttribute)allAttributes[0];

                return versionAttribute.InformationalVersion;
            }
        }

        public string AssemblyName {
            get {
                return assembly.GetName().Name;
            }
        }

        public string Description {
            get {
                object[] allAttributes = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);

                if (allAttributes.Length > 0) {
                    var descriptionAttribute = (AssemblyDescriptionAttribute)allAttributes[0];

                    return descriptionAttribute.Description;
                }

                return string.Empty;
            }
        }

        public string Product {
            get {
                object[] allAttributes = assembly.GetCustomAttributes(typeof (AssemblyProductAttribute), false);

                if (allAttributes.Length > 0) {
                    var productAttribute = (AssemblyProductAttribute)allAttributes[0];

                    return productAttribute.Product;
                }

                return string.Empty;
            }
        }

        public string Company {
            get {
                object[] allAttributes = assembly.GetCustomAttributes(typeof (AssemblyCompanyAttribute), false);

                if (allAttributes.Length > 0) {
                    var companyAttribute = (AssemblyCompanyAttribute)allAttributes[0];

                    return companyAttribute.Company;
                }

                return string.Empty;
            }
        }

        public string Copyright {
            get {
                object[] allAttributes = assembly.GetCustomAttributes(typeof (AssemblyCopyrightAttribute), false);

                if (allAttributes.Length > 0) {
                    var copyrightAttribute = (AssemblyCopyrightAttribute)allAttributes[0];

                    return copyrightAttribute.Copyright;
                }

                return string.Empty;
            }
        }

        private Assembly assembly;
    }
}
