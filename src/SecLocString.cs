using System;
using System.Text;


/**
 *  Class that parses the resource.resx for
 *  a String with the given key.
 *  Also turns '\n' into new lines.
 * 
 *  Used for Localization of Strings
 */
namespace BrariTro
{
    public static class SecLocString
    {
        public static String getString(String str)
        {
            // Turns each literal backslash-n in the resource text into Environment.NewLine.
            return Resources.Resources.ResourceManager.GetString(str).Replace("\\n", Environment.NewLine);
        }
           
    }
}
