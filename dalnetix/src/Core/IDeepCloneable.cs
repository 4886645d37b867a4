using System.Windows;

namespace dalnetix.Core
{
    /// <summary>
    /// Provides a mechanism for supporting duplicating it's value.
    /// It does not specify what value is returned. That is up to the implementer.
    /// </summary>
    public interface IDeepCloneable
    {
        /// <summary>
        /// Returns an object that is a clone of the current instance.
        /// </summary>
        /// <returns>A clone of the current object.</returns>
        object Copy();
    }

    /// <summary>
    /// Provides a mechanism for supporting duplicating it's value of specific type.
    /// </summary>
    public interface IDeepCloneable<T> : IDeepCloneable
    {
        /// <summary>
        /// Returns an object of type <see cref="T"/> that is a clone of the current instance.
        /// </summary>
        /// <returns>A clone of the current object.</returns>
        new T Copy();
    }
}
