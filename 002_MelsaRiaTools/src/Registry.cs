/*
 * Reads and writes registry values through a stack of open keys, where the top key is the one
 * every get, set, delete and list call uses. The Open* methods push a key only when it opens.
 * CloseKey pops one key and Close pops all of them, so calls must be balanced to return to a
 * parent key. The app keys live under Software\MelsaRia\<product>, with the product name taken
 * from the entry assembly. While the stack is empty, getters return their defaults or null and the
 * other calls return false.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Reflection;

#nullable enable

namespace MelsaRia.Tools
{
    /// <summary>
    /// Handles storing and retreiving values to the registry
    /// </summary>
    public class Registry
    {
        //
        // Private Members
        //
        private Stack<RegistryKey> m_keys;
        /// <summary>
        /// The product name read from the entry assembly; it forms the last part of both app key
        /// paths.
        /// </summary>
        private AssemblyProductAttribute m_product;

        //
        // Public Methods
        //
        public Registry()
        {
            m_keys = new Stack<RegistryKey>();

            Assembly asm = Assembly.GetEntryAssembly()!;

            // Throws if the entry assembly has no AssemblyProductAttribute, because element 0 is
            // read directly.
            m_product = asm!.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0] as AssemblyProductAttribute;
        }

        /// <summary>
        /// Closes every key, innermost first. Call it when finished.
        /// </summary>
        public void Close()
        {
            while (m_keys.Count > 0)
                m_keys.Pop().Close();
        }

        /// <summary>
        /// Closes only the current key, so the previous key becomes current again. Does nothing on
        /// an empty stack.
        /// </summary>
        public void CloseKey()
        {
            if (m_keys.Count > 0)
                m_keys.Pop().Close();
        }

        /// <summary>
        /// Returns the opened key, which is now also on top of the stack, or null with the stack
        /// unchanged. A missing path is created only when writable is true; a read-only open of a
        /// missing key just returns null.
        /// </summary>
        private RegistryKey? OpenKey(RegistryKey rootKey, string path, bool writable)
        {
            RegistryKey? key = null;
            int baseCount = m_keys.Count;

            try
            {
                key = rootKey.OpenSubKey(path, writable);
                if ((key == null) && (writable == true)) 
                {
                    // For "Software\MelsaRia\App", this creates Software, then MelsaRia under it,
                    // then App, pushing three keys. The loop below closes all three again.
                    string[] subPaths = path.Split('\\');
                    // Intermediate keys created here are pushed only so they can be closed back
                    // down to baseCount. This leaves the stack as it was before the create.
                    key = rootKey;

                    foreach (string subPath in subPaths)
                    {
                        key = key!.CreateSubKey(subPath);
                        if (key == null)
                            break;

                        m_keys.Push(key);
                    }
                    while (m_keys.Count > baseCount)
                        CloseKey();

                    // Reopens the full path from the root, so the key that is pushed is opened
                    // with the requested access.
                    key = rootKey.OpenSubKey(path, writable);
                }
            }
            catch (Exception )
            {
                // A create that fails part way closes the keys it pushed and opens nothing.
                while (m_keys.Count > baseCount)
                    CloseKey();
                key = null;
            }

            if(key != null)
                m_keys.Push(key);
            return key;
        }

        /// <summary>
        /// The key path is Software\MelsaRia\&lt;product name&gt; under HKLM. Writing to it usually
        /// needs elevated rights.
        /// </summary>
        public bool OpenGlobalAppKey(bool writable)
        {
            // The same path is used under both HKLM and HKCU. Only the root differs.
            string path = "Software\\MelsaRia\\" + m_product.Product;

            return OpenKey(Microsoft.Win32.Registry.LocalMachine, path, writable) != null;
        }

        public bool OpenUserAppKey(bool writable)
        {
            string path = "Software\\MelsaRia\\" + m_product.Product;

            return OpenKey(Microsoft.Win32.Registry.CurrentUser, path, writable) != null;
        }

        /// <summary>
        /// subKey is relative to the current key. The call returns false when no key is open.
        /// </summary>
        public bool OpenSubKey(string subKey, bool writable)
        {
            RegistryKey? key = null;
            if (m_keys.Count > 0)
                key = OpenKey(m_keys.Peek(), subKey, writable);

            return key != null;
        }

        public object? GetValue(string szName)
        {
            return GetValue(szName, null);
        }
        /// <summary>
        /// A missing value, a blank string, a value that is not a string, or a read failure all
        /// return defaultValue.
        /// </summary>
        public string GetValueAsString(string name, string defaultValue)
        {
            try
            {
                string? s = GetValue(name, defaultValue) as string;
                if (string.IsNullOrWhiteSpace(s))
                    s = defaultValue;
                return s;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Matches "true" in any case. Any other stored text gives false, and a missing value gives
        /// defaultValue through its string form ("True" or "False").
        /// </summary>
        public bool GetValueAsBool(string name, bool defaultValue)
        {
#pragma warning disable CA1062 // In externally visible method, validate parameter
            try
            {
                return GetValueAsString(name, defaultValue.ToString()).ToLower() == "true";
            }
            catch
            {
                return defaultValue;
            }
#pragma warning restore CA1062 // In externally visible method, validate parameter
        }

        /// <summary>
        /// The value names of the current key, or null when none is open. Unlike GetValueNames, an
        /// exception here reaches the caller.
        /// </summary>
        public string?[]? Values
        {
            get
            {
                string?[]? valueNames = null;
                if (m_keys.Count > 0)
                    valueNames = m_keys.Peek().GetValueNames();
                return valueNames;
            }
        }

        /// <summary>
        /// The subkey names of the current key, or null when none is open.
        /// </summary>
        public string?[]? SubKeys
        {
            get
            {
                string?[]? keyNames = null;
                if (m_keys.Count > 0)
                    keyNames = m_keys.Peek().GetSubKeyNames();
                return keyNames;
            }
        }

        /// <summary>
        /// The registry kind is inferred from the object's type. A read-only key or any other
        /// failure returns false instead of throwing.
        /// </summary>
        public bool SetValue(string name, object value)
        {
            bool bRet = false;
            try
            {
                if (m_keys.Count > 0)
                {
                    m_keys.Peek().SetValue(name, value);  
                    bRet = true;
                }
            }
            catch (Exception )
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Returns defObj when no key is open, the value name is missing or the read throws.
        /// </summary>
        public object? GetValue(string name, object? defObj)
        {
            object? objRet = defObj;
            try
            {
                if (m_keys.Count > 0)
                    objRet = m_keys.Peek().GetValue(name, defObj);
            }
            catch (Exception )
            {
                objRet = defObj;
            }
            return objRet;
        }

        /// <summary>
        /// The same as Values, except that a failure returns null instead of throwing.
        /// </summary>
        public string?[]? GetValueNames()
        {
            string?[]? names = null;
            try
            {
                if (m_keys.Count > 0)
                    names = m_keys.Peek().GetValueNames();
            }
            catch (Exception )
            {
            }
            return names;
        }

        /// <summary>
        /// Fails, returning false, when the subkey is missing or still has subkeys of its own.
        /// </summary>
        public bool DeleteKey(string name)
        {
            bool bRet = false;
            try
            {
                if (m_keys.Count > 0)
                {
                    m_keys.Peek().DeleteSubKey(name);  
                    bRet = true;
                }
            }
            catch (Exception )
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Returns false when the value is missing or the key is read-only.
        /// </summary>
        public bool DeleteValue(string name)
        {
            bool bRet = false;
            try
            {
                if (m_keys.Count > 0)
                {
                    m_keys.Peek().DeleteValue(name);  
                    bRet = true;
                }
            }
            catch (Exception )
            {
                bRet = false;
            }
            return bRet;
        }
    }
}
