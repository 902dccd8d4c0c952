/*
 * Looks up resources by key through the ElleBexerProperties resource manager and returns them
 * either as raw objects or parsed as bool or int. Each lookup has an overload that returns a
 * caller-supplied default when the key has no resource.
 */
using BrariTro.Resources;

namespace BrariTro
{
    public class AppProperties
    {

        public static object objectForKey(string key)
        {
            return ElleBexerProperties.ResourceManager.GetObject(key);
        }


        public static object objectForKey(string key, object defaultObject)
        {
            object obj = ElleBexerProperties.ResourceManager.GetObject(key);
            return (obj == null) ? defaultObject : obj;
        }

        
        public static bool boolValueForKey(string key)
        {
            // The resource is cast to string and then parsed with bool.Parse, so a non-string
            // resource, or text other than true/false, throws.
            string text = (string)ElleBexerProperties.ResourceManager.GetObject(key);
            return text != null && bool.Parse(text);
        }


        public static bool boolValueForKey(string key, bool defaultValue)
        {
            string text = (string)ElleBexerProperties.ResourceManager.GetObject(key);
            return (text != null) ? bool.Parse(text) : defaultValue;
        }


        public static int intValueForKey(string key)
        {
            string text = (string)ElleBexerProperties.ResourceManager.GetObject(key);
            // A missing key yields -1 when no default is given.
            return (text != null) ? int.Parse(text) : -1;
        }

        
        public static int intValueForKey(string key, int defaultValue)
        {
            string text = (string)ElleBexerProperties.ResourceManager.GetObject(key);
            return (text != null) ? int.Parse(text) : defaultValue;
        }
    }
}
