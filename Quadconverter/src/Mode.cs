/*
 * Names the four run modes, stored as the byte values 0 to 3.
 */
namespace Quadconverter
{
    internal enum Mode : byte { Check = 0, Submit = 1, Validate = 2, Preview = 3 }
}
