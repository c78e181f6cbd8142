using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Xunit;

namespace AlriNo.Tests
{
    /// <summary>
    /// APIConnector and the registry are static: tests that use them run one after another.
    /// </summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }

    /// <summary>
    /// A test class on the simulated engine TestAPI, chosen through the registry as a user would;
    /// the registry is put back and the engine uninitialized after each test.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        private readonly SavedRegistryKey m_Registry = new SavedRegistryKey(Registry.CurrentUser);

        protected EngineTest()
        {
            RegProperties.AppTestApi = 1;
            APIConnector.Initialize(false);
        }

        public void Dispose()
        {
            APIConnector.Uninitialize();
            m_Registry.Dispose();
        }
    }

    /// <summary>
    /// The program's registry key in one hive, read when made and put back as it was on Dispose:
    /// values the tests added are deleted, changed ones rewritten, and a key that did not exist is
    /// removed again.
    /// </summary>
    internal sealed class SavedRegistryKey : IDisposable
    {
        private readonly RegistryKey m_Root;
        private readonly Dictionary<string, KeyValuePair<object, RegistryValueKind>> m_Values;

        public SavedRegistryKey(RegistryKey root)
        {
            m_Root = root;
            using (RegistryKey key = root.OpenSubKey(RegProperties.RegistryFullKey))
            {
                if (key == null) return;
                m_Values = new Dictionary<string, KeyValuePair<object, RegistryValueKind>>();
                foreach (string name in key.GetValueNames())
                {
                    m_Values[name] = new KeyValuePair<object, RegistryValueKind>(key.GetValue(name), key.GetValueKind(name));
                }
            }
        }

        public void Dispose()
        {
            if (m_Values == null)
            {
                m_Root.DeleteSubKeyTree(RegProperties.RegistryFullKey, false);
                return;
            }
            using (RegistryKey key = m_Root.CreateSubKey(RegProperties.RegistryFullKey))
            {
                foreach (string name in key.GetValueNames())
                {
                    if (!m_Values.ContainsKey(name)) key.DeleteValue(name);
                }
                foreach (var value in m_Values)
                {
                    key.SetValue(value.Key, value.Value.Key, value.Value.Value);
                }
            }
        }
    }
}
