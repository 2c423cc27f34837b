/*
 * Stores user-scoped application settings under HKEY_CURRENT_USER, in a subkey per file version.
 * The path is Software, then the company name without its last character, then the product name,
 * then the version. Reads and writes go through GetPropertyValue and CreateRegKey, which check the
 * setting's scope first; a property marked with neither scope attribute, or with both, throws.
 * Upgrade and GetPreviousVersion find the newest version subkey below the current version. Upgrade
 * clears the current version's key and copies the previous version's values into it. Every method
 * logs its entry and exit through the SiAuto logging session.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using Microsoft.Win32;
using myPortalSmartAddin.Helpers;
using Gurock.SmartInspect;

namespace myPortalSmartAddin.CustomSettingsProvider
{
    internal class RegistrySettingsProvider : SettingsProvider, IApplicationSettingsProvider
    {
        /// <summary>
        /// The setter ignores assignments, so the name always follows the assembly's product name.
        /// </summary>
        public override String ApplicationName
        {
            get { return AssemblyDetails.ProductName; }
            set { /* do nothing */ }
        }

        /// <summary>
        /// Passes ApplicationName to the base class instead of the supplied name.
        /// </summary>
        public override void Initialize(string name, NameValueCollection col)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "Initialize");
            try
            {
                base.Initialize(ApplicationName, col);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Initialize");
            }
        }

        /// <summary>
        /// Writes each changed user-scoped value under the current version's key, named after the
        /// property.
        /// </summary>
        public override void SetPropertyValues(SettingsContext context,
            SettingsPropertyValueCollection propvals)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "SetPropertyValues");
            try
            {
                String currentVersion = GetCurrentVersionNumber();
                foreach (SettingsPropertyValue propval in propvals)
                {
                    // The dirty and null checks run before the scope check, so unchanged
                    // properties never reach HasSettingScope and its exceptions. A null serialized
                    // value is skipped and not written as an empty entry.
                    if (propval.IsDirty && propval.SerializedValue != null &&
                        !IsApplicationScoped(propval.Property))
                    {
                        // Opens, and creates if missing, the version key once per written
                        // property; the using block releases each handle right away.
                        using (RegistryKey regKey = CreateRegKey(propval.Property, currentVersion))
                        {
                            regKey.SetValue(propval.Name, propval.SerializedValue);
                        }
                    }
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "SetPropertyValues");
            }
        }

        /// <summary>
        /// Builds one value per requested property, all read from the current version's key.
        /// </summary>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context,
            SettingsPropertyCollection props)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPropertyValues");
            try
            {
                SettingsPropertyValueCollection propvals = new
                    SettingsPropertyValueCollection();

                String currentVersion = GetCurrentVersionNumber();

                foreach (SettingsProperty prop in props)
                {
                    SettingsPropertyValue propval = GetPropertyValue(prop, currentVersion);
                    if (propval == null)
                    {
                        SiAuto.Main.LogError("SettingsPropertyValue is null");
                    }
                    propvals.Add(propval);
                }

                return propvals;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPropertyValues");
            }
        }

        /// <summary>
        /// Reads a single property from the given version's key; GetPreviousVersion reuses it with
        /// an older version.
        /// </summary>
        private SettingsPropertyValue GetPropertyValue(SettingsProperty prop,
            String version)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPropertyValue");
            try
            {
                // Create new value for the property.
                SettingsPropertyValue propval = new SettingsPropertyValue(prop);

                // Only user-scoped properties are read from the registry; application-scoped ones
                // keep an unset serialized value.
                if (IsUserScoped(prop))
                {
                    using (RegistryKey regKey = CreateRegKey(prop, version))
                    {
                        // A name missing from the key reads as null.
                        propval.SerializedValue = regKey.GetValue(prop.Name);
                    }
                }
                // Marks the freshly loaded value as unchanged, so SetPropertyValues does not write
                // it straight back.
                propval.IsDirty = false;
                return propval;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPropertyValue");
            }
        }

        private bool IsApplicationScoped(SettingsProperty prop)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "IsApplicationScoped");
            try
            {
                return HasSettingScope(prop, typeof(ApplicationScopedSettingAttribute));
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "IsApplicationScoped");
            }
        }

        private bool IsUserScoped(SettingsProperty prop)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "IsUserScoped");
            try
            {
                return HasSettingScope(prop, typeof(UserScopedSettingAttribute));
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "IsUserScoped");
            }
        }

        /// <summary>
        /// Returns whether the property carries the requested scope attribute, and checks on the
        /// way that exactly one scope attribute is present.
        /// </summary>
        private bool HasSettingScope(SettingsProperty prop, Type attributeType)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "HasSettingScope");
            try
            {
                // Any other attribute type is only logged here; execution continues and reaches
                // the final branch that returns false.
                if (!(attributeType == typeof(ApplicationScopedSettingAttribute) || attributeType == typeof(UserScopedSettingAttribute)))
                {
                    SiAuto.Main.LogError("attributeType isn't correct");
                }

                bool appScoped = prop.Attributes[typeof(ApplicationScopedSettingAttribute)] != null;
                bool userScoped = prop.Attributes[typeof(UserScopedSettingAttribute)] != null;

                // Both scope checks throw, so the return statements below are reached only when
                // exactly one scope is set.
                if (userScoped && appScoped)
                {
                    throw new Exception("Can't mark a setting as User and Application-scoped: " +
                        prop.Name);
                }

                if (!userScoped && !appScoped)
                {
                    throw new Exception("Must mark a setting as User or Application-scoped: " +
                        prop.Name);
                }

                if (attributeType == typeof(ApplicationScopedSettingAttribute))
                {
                    return appScoped;
                }
                else if (attributeType == typeof(UserScopedSettingAttribute))
                {
                    return userScoped;
                }
                else
                {
                    SiAuto.Main.LogError("SettingsProperty scope check returned false");
                    return false;
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "HasSettingScope");
            }
        }

        /// <summary>
        /// CreateSubKey creates the key if it does not exist, so even a read leaves an empty
        /// version key behind.
        /// </summary>
        private RegistryKey CreateRegKey(SettingsProperty prop, String version)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "CreateRegKey");
            try
            {
                // An application-scoped property is only logged here; the key is still returned.
                if (IsApplicationScoped(prop))
                {
                    SiAuto.Main.LogError("Can't get Registry key for a read-only Application scoped setting: " +
                        prop.Name);
                }

                return Registry.CurrentUser.CreateSubKey(GetSubKeyPath(version));
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "CreateRegKey");
            }
        }

        private String GetSubKeyPath(String version)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetSubKeyPath");
            try
            {
                // A null or empty version is only logged, and the path then ends in a bare
                // backslash.
                if (String.IsNullOrEmpty(version))
                {
                    SiAuto.Main.LogError("version is null or empty");
                }
                return (GetVersionIndependentSubKeyPath() + "\\" + version);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetSubKeyPath");
            }
        }

        private String GetVersionIndependentSubKeyPath()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetVersionIndependentSubKeyPath");
            try
            {
                // HKEY_CURRENT_USER\Software\<Company>\<AppName>\<AppVersion>\PropertyName = PropertyValue
                String root = AssemblyDetails.CompanyName;
                // Drops the final character of the company name before building the path; an empty
                // company name makes Remove throw.
                root = root.Remove(root.Length - 1); // remove last character

                return "Software\\" + root + "\\" + AssemblyDetails.ProductName;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetVersionIndependentSubKeyPath");
            }
        }

        /// <summary>
        /// Returns the highest version subkey that is lower than the current version. It returns
        /// null when there is none, and an empty string on failure; callers test both with
        /// IsNullOrEmpty.
        /// </summary>
        private String GetPreviousVersionNumber()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPreviousVersionNumber");
            try
            {
                // If the file version cannot be parsed, the exception goes to the outer catch and
                // the method returns an empty string.
                Version currentVersion = new Version(GetCurrentVersionNumber());
                Version previousVersion = null;

                // OpenSubKey returns null when the product key does not exist yet; the
                // GetSubKeyNames call then throws, and the outer catch returns an empty string.
                using (RegistryKey root = Registry.CurrentUser.OpenSubKey(GetVersionIndependentSubKeyPath(), false))
                {
                    String[] subKeyNames = root.GetSubKeyNames();
                    foreach (String subKey in subKeyNames)
                    {
                        try
                        {
                            Version previousVersionNumber = new Version(subKey);
                            if (previousVersionNumber < currentVersion)
                            {
                                if (previousVersion == null || previousVersionNumber > previousVersion)
                                {
                                    previousVersion = previousVersionNumber;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SiAuto.Main.LogException(ex);
                            continue;
                        }
                    }
                }
                return (previousVersion != null) ? previousVersion.ToString() : null;
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
                return String.Empty;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPreviousVersionNumber");
            }
        }

        private String GetCurrentVersionNumber()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetCurrentVersionNumber");
            try
            {
                return AssemblyDetails.FileVersion;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetCurrentVersionNumber");
            }
        }

        /// <summary>
        /// Supplies the value a property had under the previous version. Application-scoped
        /// properties, and cases with no earlier version, get a value whose PropertyValue is null.
        /// </summary>
        public SettingsPropertyValue GetPreviousVersion(SettingsContext context, SettingsProperty prop)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetPreviousVersion");
            try
            {
                String previousVersion = GetPreviousVersionNumber();

                if (IsApplicationScoped(prop) || String.IsNullOrEmpty(previousVersion))
                {
                    SettingsPropertyValue propVal = new SettingsPropertyValue(prop);
                    propVal.PropertyValue = null;
                    return propVal;
                }

                return GetPropertyValue(prop, previousVersion);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetPreviousVersion");
            }
        }

        /// <summary>
        /// Deletes the current version's key together with all its subkeys. DeleteSubKeyTree throws
        /// ArgumentException when the key is absent; that case is only logged.
        /// </summary>
        public void Reset(SettingsContext context)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "Reset");
            try
            {
                Registry.CurrentUser.DeleteSubKeyTree(GetSubKeyPath(GetCurrentVersionNumber()));
            }
            catch (ArgumentException ex)
            {
                SiAuto.Main.LogException(ex);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Reset");
            }
        }

        /// <summary>
        /// With no earlier version key this returns without touching the registry.
        /// </summary>
        public void Upgrade(SettingsContext context, SettingsPropertyCollection properties)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "Upgrade");
            try
            {
                String previousVersion = GetPreviousVersionNumber();

                if (String.IsNullOrEmpty(previousVersion))
                {
                    return;
                }

                // Clears the current version's key first, so only the copied values remain, not
                // values written earlier under the current version.
                Reset(context);

                String currentVersion = GetCurrentVersionNumber();

                using (RegistryKey previousVersionKey = Registry.CurrentUser.OpenSubKey(
                    GetSubKeyPath(previousVersion), false))
                {
                    // Recreates the current version's key that Reset just removed.
                    using (RegistryKey currentVersionKey = Registry.CurrentUser.CreateSubKey(
                        GetSubKeyPath(currentVersion), RegistryKeyPermissionCheck.ReadWriteSubTree))
                    {
                        // Copies only the values stored directly in the previous version's key;
                        // its subkeys are not copied.
                        String[] valueNames = previousVersionKey.GetValueNames();
                        foreach (String valueName in valueNames)
                        {
                            Object value = previousVersionKey.GetValue(valueName);
                            if (value != null)
                            {
                                currentVersionKey.SetValue(valueName, value);
                            }
                        }
                    }
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Upgrade");
            }
        }
    }
}
