/*
 * Declares two small internal classes: NoAccountProxy, which has only an empty constructor, and
 * SessionHeaderType, which holds the single header string given at construction.
 */
using Microsoft.Win32;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace BrariTro.Tabs.MoreTab.Options.Remote_Logout
{
    class NoAccountProxy
    {
        public NoAccountProxy()
        {
        }
    }

    class SessionHeaderType
    {
        public String headerString { get; set; }
        public SessionHeaderType(String input)
        {
            headerString = input;
        }
    }
}
