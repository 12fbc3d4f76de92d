namespace wkfmssql
{
    [global::System.CodeDom.Compiler.GeneratedCode("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.7.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::System.Reflection.Obfuscation(Exclude=true, ApplyToMembers=true)]
    public class Strings
    {
        private static global::System.Resources.ResourceManager _resourceManager;
        private static object _internalSyncObject;
        private static global::System.Globalization.CultureInfo _resourceCulture;

        public Strings()
        {
        }

        public static object InternalSyncObject
        {
            get
            {
                if ((_internalSyncObject == null))
                {
                    System.Threading.Interlocked.CompareExchange(ref _internalSyncObject, new object(), null);
                }
                return _internalSyncObject;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((_resourceManager == null))
                {
                    System.Threading.Monitor.Enter(InternalSyncObject);
                    try
                    {
                        if ((_resourceManager == null))
                        {
                            System.Threading.Interlocked.Exchange(ref _resourceManager, new global::System.Resources.ResourceManager("wkfmssql.Strings", global::System.Reflection.Assembly.GetAssembly(typeof(Strings))));
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(InternalSyncObject);
                    }
                }
                return _resourceManager;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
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

        public static string str12288
        {
          get
          {
            return ResourceManager.GetString("str12288", _resourceCulture);
          }
        }

        public static string str40960
        {
          get
          {
            return ResourceManager.GetString("str40960", _resourceCulture);
          }
        }

        public static string str40961
        {
          get
          {
            return ResourceManager.GetString("str40961", _resourceCulture);
          }
        }

        public static string str61440
        {
          get
          {
            return ResourceManager.GetString("str61440", _resourceCulture);
          }
        }

        public static string str61441
        {
          get
          {
            return ResourceManager.GetString("str61441", _resourceCulture);
          }
        }

        public static string str8192
        {
          get
          {
            return ResourceManager.GetString("str8192", _resourceCulture);
          }
        }

        public static string str8193
        {
          get
          {
            return ResourceManager.GetString("str8193", _resourceCulture);
          }
        }

        public static string str8194
        {
          get
          {
            return ResourceManager.GetString("str8194", _resourceCulture);
          }
        }

        public static string str8195
        {
          get
          {
            return ResourceManager.GetString("str8195", _resourceCulture);
          }
        }

        public static string str8196
        {
          get
          {
            return ResourceManager.GetString("str8196", _resourceCulture);
          }
        }

        public static string str8197
        {
          get
          {
            return ResourceManager.GetString("str8197", _resourceCulture);
          }
        }

        public static string str8198
        {
          get
          {
            return ResourceManager.GetString("str8198", _resourceCulture);
          }
        }

        public static string str8199
        {
          get
          {
            return ResourceManager.GetString("str8199", _resourceCulture);
          }
        }

        public static string str8200
        {
          get
          {
            return ResourceManager.GetString("str8200", _resourceCulture);
          }
        }

        public static string str8201
        {
          get
          {
            return ResourceManager.GetString("str8201", _resourceCulture);
          }
        }

        public static string str8202
        {
          get
          {
            return ResourceManager.GetString("str8202", _resourceCulture);
          }
        }

        public static string str8203
        {
          get
          {
            return ResourceManager.GetString("str8203", _resourceCulture);
          }
        }

        public static string str8204
        {
          get
          {
            return ResourceManager.GetString("str8204", _resourceCulture);
          }
        }

        public static string str8205
        {
          get
          {
            return ResourceManager.GetString("str8205", _resourceCulture);
          }
        }

        public static string str8206
        {
          get
          {
            return ResourceManager.GetString("str8206", _resourceCulture);
          }
        }

        public static string str8207
        {
          get
          {
            return ResourceManager.GetString("str8207", _resourceCulture);
          }
        }

        public static string str8208
        {
          get
          {
            return ResourceManager.GetString("str8208", _resourceCulture);
          }
        }

        public static string str8209
        {
          get
          {
            return ResourceManager.GetString("str8209", _resourceCulture);
          }
        }

        public static string str8210
        {
          get
          {
            return ResourceManager.GetString("str8210", _resourceCulture);
          }
        }

        public static string str8211
        {
          get
          {
            return ResourceManager.GetString("str8211", _resourceCulture);
          }
        }

        public static string str8212
        {
          get
          {
            return ResourceManager.GetString("str8212", _resourceCulture);
          }
        }

        public static string str8213
        {
          get
          {
            return ResourceManager.GetString("str8213", _resourceCulture);
          }
        }

        public static string str8214
        {
          get
          {
            return ResourceManager.GetString("str8214", _resourceCulture);
          }
        }

        public static string str8215
        {
          get
          {
            return ResourceManager.GetString("str8215", _resourceCulture);
          }
        }

        public static string str8216
        {
          get
          {
            return ResourceManager.GetString("str8216", _resourceCulture);
          }
        }

        public static string str8217
        {
          get
          {
            return ResourceManager.GetString("str8217", _resourceCulture);
          }
        }

        public static string str8218
        {
          get
          {
            return ResourceManager.GetString("str8218", _resourceCulture);
          }
        }

        public static string str8219
        {
          get
          {
            return ResourceManager.GetString("str8219", _resourceCulture);
          }
        }

        public static string str8220
        {
          get
          {
            return ResourceManager.GetString("str8220", _resourceCulture);
          }
        }

        public static string str8221
        {
          get
          {
            return ResourceManager.GetString("str8221", _resourceCulture);
          }
        }

        public static string str8222
        {
          get
          {
            return ResourceManager.GetString("str8222", _resourceCulture);
          }
        }

        public static string str8223
        {
          get
          {
            return ResourceManager.GetString("str8223", _resourceCulture);
          }
        }

        public static string str8224
        {
          get
          {
            return ResourceManager.GetString("str8224", _resourceCulture);
          }
        }

        public static string str8225
        {
          get
          {
            return ResourceManager.GetString("str8225", _resourceCulture);
          }
        }

        public static string str8226
        {
          get
          {
            return ResourceManager.GetString("str8226", _resourceCulture);
          }
        }

        public static string str8227
        {
          get
          {
            return ResourceManager.GetString("str8227", _resourceCulture);
          }
        }

        public static string str8228
        {
          get
          {
            return ResourceManager.GetString("str8228", _resourceCulture);
          }
        }

        public static string str8229
        {
          get
          {
            return ResourceManager.GetString("str8229", _resourceCulture);
          }
        }

        public static string str8230
        {
          get
          {
            return ResourceManager.GetString("str8230", _resourceCulture);
          }
        }

        public static string str8231
        {
          get
          {
            return ResourceManager.GetString("str8231", _resourceCulture);
          }
        }

        public static string str8232
        {
          get
          {
            return ResourceManager.GetString("str8232", _resourceCulture);
          }
        }

        public static string str8233
        {
          get
          {
            return ResourceManager.GetString("str8233", _resourceCulture);
          }
        }

        public static string str8234
        {
          get
          {
            return ResourceManager.GetString("str8234", _resourceCulture);
          }
        }

        public static string str8235
        {
          get
          {
            return ResourceManager.GetString("str8235", _resourceCulture);
          }
        }

        public static string str8236
        {
          get
          {
            return ResourceManager.GetString("str8236", _resourceCulture);
          }
        }

        public static string str8237
        {
          get
          {
            return ResourceManager.GetString("str8237", _resourceCulture);
          }
        }

        public static string str8238
        {
          get
          {
            return ResourceManager.GetString("str8238", _resourceCulture);
          }
        }

        public static string str8239
        {
          get
          {
            return ResourceManager.GetString("str8239", _resourceCulture);
          }
        }

        public static string str8240
        {
          get
          {
            return ResourceManager.GetString("str8240", _resourceCulture);
          }
        }

        public static string str8241
        {
          get
          {
            return ResourceManager.GetString("str8241", _resourceCulture);
          }
        }

        public static string str8242
        {
          get
          {
            return ResourceManager.GetString("str8242", _resourceCulture);
          }
        }

        public static string str8243
        {
          get
          {
            return ResourceManager.GetString("str8243", _resourceCulture);
          }
        }

        public static string str8244
        {
          get
          {
            return ResourceManager.GetString("str8244", _resourceCulture);
          }
        }

        public static string str8245
        {
          get
          {
            return ResourceManager.GetString("str8245", _resourceCulture);
          }
        }

        public static string str8246
        {
          get
          {
            return ResourceManager.GetString("str8246", _resourceCulture);
          }
        }

        public static string str8247
        {
          get
          {
            return ResourceManager.GetString("str8247", _resourceCulture);
          }
        }

        public static string str8248
        {
          get
          {
            return ResourceManager.GetString("str8248", _resourceCulture);
          }
        }

        public static string str8249
        {
          get
          {
            return ResourceManager.GetString("str8249", _resourceCulture);
          }
        }

        public static string str8250
        {
          get
          {
            return ResourceManager.GetString("str8250", _resourceCulture);
          }
        }

        public static string str8251
        {
          get
          {
            return ResourceManager.GetString("str8251", _resourceCulture);
          }
        }

        public static string str8252
        {
          get
          {
            return ResourceManager.GetString("str8252", _resourceCulture);
          }
        }

        public class ResourceNames {
            public const string str12288 = "str12288";
    
            public const string str40960 = "str40960";
    
            public const string str40961 = "str40961";
    
            public const string str61440 = "str61440";
    
            public const string str61441 = "str61441";
    
            public const string str8192 = "str8192";
    
            public const string str8193 = "str8193";
    
            public const string str8194 = "str8194";
    
            public const string str8195 = "str8195";
    
            public const string str8196 = "str8196";
    
            public const string str8197 = "str8197";
    
            public const string str8198 = "str8198";
    
            public const string str8199 = "str8199";
    
            public const string str8200 = "str8200";
    
            public const string str8201 = "str8201";
    
            public const string str8202 = "str8202";
    
            public const string str8203 = "str8203";
    
            public const string str8204 = "str8204";
    
            public const string str8205 = "str8205";
    
            public const string str8206 = "str8206";
    
            public const string str8207 = "str8207";
    
            public const string str8208 = "str8208";
    
            public const string str8209 = "str8209";
    
            public const string str8210 = "str8210";
    
            public const string str8211 = "str8211";
    
            public const string str8212 = "str8212";
    
            public const string str8213 = "str8213";
    
            public const string str8214 = "str8214";
    
            public const string str8215 = "str8215";
    
            public const string str8216 = "str8216";
    
            public const string str8217 = "str8217";
    
            public const string str8218 = "str8218";
    
            public const string str8219 = "str8219";
    
            public const string str8220 = "str8220";
    
            public const string str8221 = "str8221";
    
            public const string str8222 = "str8222";
    
            public const string str8223 = "str8223";
    
            public const string str8224 = "str8224";
    
            public const string str8225 = "str8225";
    
            public const string str8226 = "str8226";
    
            public const string str8227 = "str8227";
    
            public const string str8228 = "str8228";
    
            public const string str8229 = "str8229";
    
            public const string str8230 = "str8230";
    
            public const string str8231 = "str8231";
    
            public const string str8232 = "str8232";
    
            public const string str8233 = "str8233";
    
            public const string str8234 = "str8234";
    
            public const string str8235 = "str8235";
    
            public const string str8236 = "str8236";
    
            public const string str8237 = "str8237";
    
            public const string str8238 = "str8238";
    
            public const string str8239 = "str8239";
    
            public const string str8240 = "str8240";
    
            public const string str8241 = "str8241";
    
            public const string str8242 = "str8242";
    
            public const string str8243 = "str8243";
    
            public const string str8244 = "str8244";
    
            public const string str8245 = "str8245";
    
            public const string str8246 = "str8246";
    
            public const string str8247 = "str8247";
    
            public const string str8248 = "str8248";
    
            public const string str8249 = "str8249";
    
            public const string str8250 = "str8250";
    
            public const string str8251 = "str8251";
    
            public const string str8252 = "str8252";
        }
    }
}
