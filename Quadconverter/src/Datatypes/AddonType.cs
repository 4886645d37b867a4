using System;

namespace Quadconverter.Datatypes
{
    /// <summary>
    /// The lower-cased member names become XML element names in Versions.Write, so renaming a
    /// member changes the output.
    /// </summary>
    public enum AddonType : byte
    {
        /// <summary>
        /// Mit None wird definiert, dass es sich nicht um Plugin, Template oder Icon handelt.
        /// </summary>
        None,
        /// <summary>
        /// Mit PlugIn wird definiert, dass diese Version der Identifizierung eines PlugIns dient.
        /// </summary>
        PlugIn,
        /// <summary>
        /// Mit Symbols wird definiert, dass diese Version der Identifizierung eines Sets von Icons dient.
        /// </summary>
        Symbols,
        /// <summary>
        /// Mit Template wird definiert, dass diese Version der Identifizierung eines Templates dient.
        /// </summary>
        Template
    }

}
