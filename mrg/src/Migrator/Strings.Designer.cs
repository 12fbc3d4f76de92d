namespace Migrator
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;

    /// <summary>
    /// A strongly typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.7.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Strings
    {

        /// <summary>
        ///  The resource manager instance used by the <see cref="Strings"/>.
        /// </summary>
        static private System.Resources.ResourceManager _resourceManager;

        /// <summary>
        ///	Returns the internal SyncObject of <see cref="Strings"/>.
        /// </summary>
        static private object _internalSyncObject;

        /// <summary>
        /// Override the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        static private System.Globalization.CultureInfo _resourceCulture;

        /// <summary>
        /// Returns the internal SyncObject.
        /// </summary>
        static public object InternalSyncObject
        {
            get
            {
                if ((_internalSyncObject == null))
                {
                    object lcObject = new object();
                    System.Threading.Interlocked.CompareExchange(
						ref _internalSyncObject, lcObject, null);
                }
				return _internalSyncObject;
            }
        }
        
        /// <summary>
        /// Returns the cached ResourceManager instance used by the <see cref="Strings"/>.
        /// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        static public global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((_resourceManager == null))
                {
                    System.Threading.Monitor.Enter(Strings.InternalSyncObject);
                    try
                    {
                        if ((_resourceManager == null))
                        {
							System.Resources.ResourceManager lcTemp = new System.Resources.ResourceManager("Migrator.Strings", typeof(Strings).Assembly);			
							System.Threading.Interlocked.Exchange(ref _resourceManager, lcTemp);
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(Strings.InternalSyncObject);
                    }
                }
                return _resourceManager;
            }
        }
        
        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        static public global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return _resourceCulture;
            }
            set
            {
                _resourceCulture = value;
            }
        }
        
		/// <summary>
        /// Looks up a localized string similar to Performing Database Migration....
        /// </summary>
        static public string str12288
        {
            get
            {
                return ResourceManager.GetString("str12288", _resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Migrator....
        /// </summary>
        static public string str61440
        {
            get
            {
                return ResourceManager.GetString("str61440", _resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Migration in Process, please Wait....
        /// </summary>
        static public string str61441
        {
            get
            {
                return ResourceManager.GetString("str61441", _resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Status....
        /// </summary>
        static public string str61442
        {
            get
            {
                return ResourceManager.GetString("str61442", _resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Convert DataTable %1  with %2 rows and %3 columns.
		/// </summary>
        static public string str65535
        {
            get
            {
                return ResourceManager.GetString("str65535", _resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Fill DataTable %1  with %2 rows and %3 columns.
		/// </summary>
        static public string str8192
        {
            get
            {
                return ResourceManager.GetString("str8192", _resourceCulture);
            }
        }

        public class ResourceNames
        {

            /// <summary>
            /// Looks up a localized string similar to Performing Database Migration....
            /// </summary>
            public const  string str12288 = "str12288";
            
            /// <summary>
            /// Looks up a localized string similar to Migrator....
            /// </summary>
            public const  string str61440 = "str61440";
            
            /// <summary>
            /// Looks up a localized string similar to Migration in Process, please Wait....
            /// </summary>
            public const  string str61441 = "str61441";

            /// <summary>
            /// Looks up a localized string similar to Status....
            /// </summary>
            public const  string str61442 = "str61442";
            
            /// <summary>
            /// Looks up a localized string similar to Convert DataTable %1  with %2 rows and %3 columns.
		    /// </summary>
            public const string str65535 = "str65535";
            
            /// <summary>
            /// Looks up a localized string similar to Fill DataTable %1  with %2 rows and %3 columns.
	        /// </summary>
            public const string str8192 = "str8192";
        }
    }
}
