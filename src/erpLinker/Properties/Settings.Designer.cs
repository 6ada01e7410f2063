/*
 * Settings of the automatic sync intervals (minutes, 0 = off), kept per user. Written by hand to
 * match Settings.settings, since its generator does not run in dotnet build.
 */
using System.Configuration;

namespace erpLinker.Properties
{
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int auto_sync_tw_nexoSklep
        {
            get { return (int)this["auto_sync_tw_nexoSklep"]; }
            set { this["auto_sync_tw_nexoSklep"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int auto_sync_stany_nexoSklep
        {
            get { return (int)this["auto_sync_stany_nexoSklep"]; }
            set { this["auto_sync_stany_nexoSklep"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int auto_sync_zam_sklepNexo
        {
            get { return (int)this["auto_sync_zam_sklepNexo"]; }
            set { this["auto_sync_zam_sklepNexo"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int auto_sync_zam_nexoSklep
        {
            get { return (int)this["auto_sync_zam_nexoSklep"]; }
            set { this["auto_sync_zam_nexoSklep"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int auto_sync_tw_sklepNexo
        {
            get { return (int)this["auto_sync_tw_sklepNexo"]; }
            set { this["auto_sync_tw_sklepNexo"] = value; }
        }
    }
}
