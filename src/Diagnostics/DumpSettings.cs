/*
 * Holds dump options as mutable public fields; by default, items are limited to 50 and depth to 5.
 */
namespace Utilities.Diagnostics
{
    public class DumpSettings
    {
        public bool DisplayPrivate = false;
        
        public bool UseFullClassNames = false;

        public int MaxItems = 50;

        public int MaxDepth = 5;
    }
}
