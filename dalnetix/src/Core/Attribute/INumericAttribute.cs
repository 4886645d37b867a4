/*
 * Declares a contract for objects that expose their value as an integer.
 */
using System;
using System.Windows;

namespace dalnetix.Core.Attribute
{
    public interface INumericAttribute
    {
        int AsInteger
        {
            get;
        }
    }
}
