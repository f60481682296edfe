using System;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Helpers that read or create typed view container settings. Errors are logged, and a fallback
    /// value is returned instead of throwing.
    /// </summary>
    public static class VPApplicationViewSettingsHelper
    {
        /// <summary>
        /// Method to initially read the value of a specified view property.
        /// </summary>
        /// <param name="settingContainer">The view property container which contains the view property.</param>
        /// <param name="viewIdSetting">View identifier.</param>
        /// <param name="viewSettingName">Name of the view property to read.</param>
        /// <returns></returns>
        public static bool InitializeViewSettingFlag(VPViewContainerSettings settingContainer, uint viewIdSetting, String viewSettingName)
        {
            // A null container returns false and creates nothing.
            if (settingContainer == null)
            {
                return false;
            }

            try
            {
                var setting = settingContainer.Get(viewSettingName);
                // An existing setting is kept with its stored value. Otherwise a new one is
                // created from the name, the id and the default value.
                var newSetting = setting ?? new VPViewContainerSetting()
                {
                    Id = viewIdSetting,
                    Name = viewSettingName,
                    ValueAsBool = false
                };
                // The setting is stored back into the container even when it already existed, so a
                // newly created default is saved on the next write.
                settingContainer.Set(newSetting);
                // A stored value whose Type is not Boolean, or that fails to parse, gives false.
                if (newSetting.ProvideValue() is bool value)
                {
                    return value;
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(settingContainer, ex);
            }
            return false;
        }

        /// <summary>
        /// Same as InitializeViewSettingFlag for doubles. A null container returns 0, not
        /// defaultValue.
        /// </summary>
        public static double InitializeViewSettingDoubleValue(VPViewContainerSettings settingContainer, uint viewIdSetting, String viewSettingName, double defaultValue)
        {
            if (settingContainer == null)
            {
                return 0D;
            }

            try
            {
                var setting = settingContainer.Get(viewSettingName);
                var newSetting = setting ?? new VPViewContainerSetting()
                {
                    Id = viewIdSetting,
                    Name = viewSettingName,
                    ValueAsDouble = defaultValue,
                };
                settingContainer.Set(newSetting);
                // If the stored Type is not Double (for example Int64), defaultValue is returned
                // even though the setting exists.
                if (newSetting.ProvideValue() is double value)
                {
                    return value;
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(settingContainer, ex);
            }
            return defaultValue;
        }

        /// <summary>
        /// Same as the double variant for long values. A null container returns 0.
        /// </summary>
        public static long InitializeViewSettingLongValue(VPViewContainerSettings settingContainer, uint viewIdSetting, String viewSettingName, long defaultValue)
        {
            if (settingContainer == null)
            {
                return 0L;
            }

            try
            {
                var setting = settingContainer.Get(viewSettingName);
                var newSetting = setting ?? new VPViewContainerSetting()
                {
                    Id = viewIdSetting,
                    Name = viewSettingName,
                    ValueAsLong = defaultValue,
                };
                settingContainer.Set(newSetting);
                // A stored Double does not match here, so defaultValue is returned.
                if (newSetting.ProvideValue() is long value)
                {
                    return value;
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(settingContainer, ex);
            }
            return defaultValue;
        }

        /// <summary>
        /// Method to safely set the value of a specified view property..
        /// </summary>
        /// <param name="source">The owner of the view property, which will be used to mark the setting as changed.</param>
        /// <param name="settingContainer">The view property container which contains the view property.</param>
        /// <param name="settingName">Name of the view property to read.</param>
        /// <param name="value">The new value of the view property.</param>
        /// <remarks>If the <see cref="source"/> parameter is <c>null</c>, then the settings changed flag will not be set.</remarks>
        public static void SetViewSettingFlag(IVPViewSettingsOwner source, VPViewContainerSettings settingContainer, string settingName, bool value)
        {
            try
            {
                // A missing setting is not created here, so the value is dropped. The changed flag
                // is still raised below.
                var setting = settingContainer?.Get(settingName);
                if (setting != null)
                {
                    setting.ValueAsBool = value;
                }

                // The owner is marked changed whenever it is given, even when no setting was found
                // or updated.
                if (source != null)
                {
                    source.IsSettingsChanged = true;
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(settingContainer, ex);
            }
        }

        /// <summary>
        /// Method to safely set the value of a specified view property..
        /// </summary>
        /// <param name="source">The owner of the view property, which will be used to mark the setting as changed.</param>
        /// <param name="settingContainer">The view property container which contains the view property.</param>
        /// <param name="settingName">Name of the view property to read.</param>
        /// <param name="value">The new value of the view property.</param>
        /// <remarks>If the <see cref="source"/> parameter is <c>null</c>, then the settings changed flag will not be set.</remarks>
        public static void SetViewSettingDouble(IVPViewSettingsOwner source, VPViewContainerSettings settingContainer, string settingName, double value)
        {
            try
            {
                // A missing setting is not created here, so the value is dropped. The changed flag
                // is still raised below.
                var setting = settingContainer?.Get(settingName);
                if (setting != null)
                {
                    setting.ValueAsDouble = value;
                }

                if (source != null)
                {
                    source.IsSettingsChanged = true;
                }
            }
            catch(Exception ex)
            {
                VPLoggingFunctions.Error(settingContainer, ex);
            }
        }

        /// <summary>
        /// Method to safely set the value of a specified view property..
        /// </summary>
        /// <param name="source">The owner of the view property, which will be used to mark the setting as changed.</param>
        /// <param name="settingContainer">The view property container which contains the view property.</param>
        /// <param name="settingName">Name of the view property to read.</param>
        /// <param name="value">The new value of the view property.</param>
        /// <remarks>If the <see cref="source"/> parameter is <c>null</c>, then the settings changed flag will not be set.</remarks>
        public static void SetViewSettingLong(IVPViewSettingsOwner source, VPViewContainerSettings settingContainer, string settingName, long value)
        {
            try
            {
                // A missing setting is not created here, so the value is dropped. The changed flag
                // is still raised below.
                var setting = settingContainer?.Get(settingName);
                if (setting != null)
                {
                    setting.ValueAsLong = value;
                }

                if (source != null)
                {
                    source.IsSettingsChanged = true;
                }
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(settingContainer, ex);
            }
        }



    }
}
