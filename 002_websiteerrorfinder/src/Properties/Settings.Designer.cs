namespace website_error_finder.Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.example.com")]
        public string LastWebsiteEntered {
            get {
                return ((string)(this["LastWebsiteEntered"]));
            }
            set {
                this["LastWebsiteEntered"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int RequestDelayCount {
            get {
                return ((int)(this["RequestDelayCount"]));
            }
            set {
                this["RequestDelayCount"] = value;
            }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CheckForLargeFormats {
            get {
                return ((bool)(this["CheckForLargeFormats"]));
            }
            set {
                this["CheckForLargeFormats"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool OnlyShowEachErrorOnceEvenIfItsOnMultiplePages {
            get {
                return ((bool)(this["OnlyShowEachErrorOnceEvenIfItsOnMultiplePages"]));
            }
            set {
                this["OnlyShowEachErrorOnceEvenIfItsOnMultiplePages"] = value;
            }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowSameErrorMulipleTimesIfItsOnMultiplePages {
            get {
                return ((bool)(this["ShowSameErrorMulipleTimesIfItsOnMultiplePages"]));
            }
            set {
                this["ShowSameErrorMulipleTimesIfItsOnMultiplePages"] = value;
            }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int ConcurrentRequestTaskCount {
            get {
                return ((int)(this["ConcurrentRequestTaskCount"]));
            }
            set {
                this["ConcurrentRequestTaskCount"] = value;
            }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CheckForBrokenImages {
            get {
                return ((bool)(this["CheckForBrokenImages"]));
            }
            set {
                this["CheckForBrokenImages"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CheckForBrokenPages {
            get {
                return ((bool)(this["CheckForBrokenPages"]));
            }
            set {
                this["CheckForBrokenPages"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CheckForBrokenCSS {
            get {
                return ((bool)(this["CheckForBrokenCSS"]));
            }
            set {
                this["CheckForBrokenCSS"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CheckForBrokenJavaScript {
            get {
                return ((bool)(this["CheckForBrokenJavaScript"]));
            }
            set {
                this["CheckForBrokenJavaScript"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CheckForCommonErrorsOnPage {
            get {
                return ((bool)(this["CheckForCommonErrorsOnPage"]));
            }
            set {
                this["CheckForCommonErrorsOnPage"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("an error has occurred\r\nplease try again later\r\nmysql connection\r\nfailed to load")]
        public string CommonErrorMessages {
            get {
                return ((string)(this["CommonErrorMessages"]));
            }
            set {
                this["CommonErrorMessages"] = value;
            }
        }
    }
}
