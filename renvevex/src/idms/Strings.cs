namespace idms
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.7.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute(), System.Reflection.ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    public class Strings
    {

        private static System.Resources.ResourceManager _resourceManager;

        private static object _internalSyncObject;

        private static System.Globalization.CultureInfo _resourceCulture;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Access to resources for consumers of this strings class")]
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

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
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
                            System.Threading.Interlocked.Exchange(ref _resourceManager, new System.Resources.ResourceManager("idms.Strings", typeof(Strings).Assembly));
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

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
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

        public static string str12289
        {
            get
            {
                return ResourceManager.GetString("str12289", _resourceCulture);
            }
        }

        public static string str12290
        {
            get
            {
                return ResourceManager.GetString("str12290", _resourceCulture);
            }
        }

        public static string str12291
        {
            get
            {
                return ResourceManager.GetString("str12291", _resourceCulture);
            }
        }

        public static string str12292
        {
            get
            {
                return ResourceManager.GetString("str12292", _resourceCulture);
            }
        }

        public static string str12293
        {
            get
            {
                return ResourceManager.GetString("str12293", _resourceCulture);
            }
        }

        public static string str12294
        {
            get
            {
                return ResourceManager.GetString("str12294", _resourceCulture);
            }
        }

        public static string str12295
        {
            get
            {
                return ResourceManager.GetString("str12295", _resourceCulture);
            }
        }

        public static string str12296
        {
            get
            {
                return ResourceManager.GetString("str12296", _resourceCulture);
            }
        }

        public static string str12297
        {
            get
            {
                return ResourceManager.GetString("str12297", _resourceCulture);
            }
        }

        public static string str12298
        {
            get
            {
                return ResourceManager.GetString("str12298", _resourceCulture);
            }
        }

        public static string str12299
        {
            get
            {
                return ResourceManager.GetString("str12299", _resourceCulture);
            }
        }

        public static string str12300
        {
            get
            {
                return ResourceManager.GetString("str12300", _resourceCulture);
            }
        }

        public static string str12301
        {
            get
            {
                return ResourceManager.GetString("str12301", _resourceCulture);
            }
        }

        public static string str12302
        {
            get
            {
                return ResourceManager.GetString("str12302", _resourceCulture);
            }
        }

        public static string str12303
        {
            get
            {
                return ResourceManager.GetString("str12303", _resourceCulture);
            }
        }

        public static string str12304
        {
            get
            {
                return ResourceManager.GetString("str12304", _resourceCulture);
            }
        }

        public static string str12305
        {
            get
            {
                return ResourceManager.GetString("str12305", _resourceCulture);
            }
        }

        public static string str12306
        {
            get
            {
                return ResourceManager.GetString("str12306", _resourceCulture);
            }
        }

        public static string str12307
        {
            get
            {
                return ResourceManager.GetString("str12307", _resourceCulture);
            }
        }

        public static string str12308
        {
            get
            {
                return ResourceManager.GetString("str12308", _resourceCulture);
            }
        }

        public static string str12309
        {
            get
            {
                return ResourceManager.GetString("str12309", _resourceCulture);
            }
        }

        public static string str12310
        {
            get
            {
                return ResourceManager.GetString("str12310", _resourceCulture);
            }
        }

        public static string str12311
        {
            get
            {
                return ResourceManager.GetString("str12311", _resourceCulture);
            }
        }

        public static string str12312
        {
            get
            {
                return ResourceManager.GetString("str12312", _resourceCulture);
            }
        }

        public static string str12313
        {
            get
            {
                return ResourceManager.GetString("str12313", _resourceCulture);
            }
        }

        public static string str12314
        {
            get
            {
                return ResourceManager.GetString("str12314", _resourceCulture);
            }
        }

        public static string str12315
        {
            get
            {
                return ResourceManager.GetString("str12315", _resourceCulture);
            }
        }

        public static string str12316
        {
            get
            {
                return ResourceManager.GetString("str12316", _resourceCulture);
            }
        }

        public static string str12317
        {
            get
            {
                return ResourceManager.GetString("str12317", _resourceCulture);
            }
        }

        public static string str12318
        {
            get
            {
                return ResourceManager.GetString("str12318", _resourceCulture);
            }
        }

        public static string str12319
        {
            get
            {
                return ResourceManager.GetString("str12319", _resourceCulture);
            }
        }

        public static string str12320
        {
            get
            {
                return ResourceManager.GetString("str12320", _resourceCulture);
            }
        }

        public static string str12321
        {
            get
            {
                return ResourceManager.GetString("str12321", _resourceCulture);
            }
        }

        public static string str4096
        {
            get
            {
                return ResourceManager.GetString("str4096", _resourceCulture);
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

        public static string str40962
        {
            get
            {
                return ResourceManager.GetString("str40962", _resourceCulture);
            }
        }

        public static string str40963
        {
            get
            {
                return ResourceManager.GetString("str40963", _resourceCulture);
            }
        }

        public static string str40964
        {
            get
            {
                return ResourceManager.GetString("str40964", _resourceCulture);
            }
        }

        public static string str40965
        {
            get
            {
                return ResourceManager.GetString("str40965", _resourceCulture);
            }
        }

        public static string str40966
        {
            get
            {
                return ResourceManager.GetString("str40966", _resourceCulture);
            }
        }

        public static string str40967
        {
            get
            {
                return ResourceManager.GetString("str40967", _resourceCulture);
            }
        }

        public static string str40968
        {
            get
            {
                return ResourceManager.GetString("str40968", _resourceCulture);
            }
        }

        public static string str40969
        {
            get
            {
                return ResourceManager.GetString("str40969", _resourceCulture);
            }
        }

        public static string str4097
        {
            get
            {
                return ResourceManager.GetString("str4097", _resourceCulture);
            }
        }

        public static string str40970
        {
            get
            {
                return ResourceManager.GetString("str40970", _resourceCulture);
            }
        }

        public static string str40971
        {
            get
            {
                return ResourceManager.GetString("str40971", _resourceCulture);
            }
        }

        public static string str40972
        {
            get
            {
                return ResourceManager.GetString("str40972", _resourceCulture);
            }
        }

        public static string str40973
        {
            get
            {
                return ResourceManager.GetString("str40973", _resourceCulture);
            }
        }

        public static string str4098
        {
            get
            {
                return ResourceManager.GetString("str4098", _resourceCulture);
            }
        }

        public static string str4099
        {
            get
            {
                return ResourceManager.GetString("str4099", _resourceCulture);
            }
        }

        public static string str4100
        {
            get
            {
                return ResourceManager.GetString("str4100", _resourceCulture);
            }
        }

        public static string str4101
        {
            get
            {
                return ResourceManager.GetString("str4101", _resourceCulture);
            }
        }

        public static string str4102
        {
            get
            {
                return ResourceManager.GetString("str4102", _resourceCulture);
            }
        }

        public static string str4103
        {
            get
            {
                return ResourceManager.GetString("str4103", _resourceCulture);
            }
        }

        public static string str4104
        {
            get
            {
                return ResourceManager.GetString("str4104", _resourceCulture);
            }
        }

        public static string str4105
        {
            get
            {
                return ResourceManager.GetString("str4105", _resourceCulture);
            }
        }

        public static string str4106
        {
            get
            {
                return ResourceManager.GetString("str4106", _resourceCulture);
            }
        }

        public static string str4107
        {
            get
            {
                return ResourceManager.GetString("str4107", _resourceCulture);
            }
        }

        public static string str4108
        {
            get
            {
                return ResourceManager.GetString("str4108", _resourceCulture);
            }
        }

        public static string str4109
        {
            get
            {
                return ResourceManager.GetString("str4109", _resourceCulture);
            }
        }

        public static string str4110
        {
            get
            {
                return ResourceManager.GetString("str4110", _resourceCulture);
            }
        }

        public static string str4111
        {
            get
            {
                return ResourceManager.GetString("str4111", _resourceCulture);
            }
        }

        public static string str4112
        {
            get
            {
                return ResourceManager.GetString("str4112", _resourceCulture);
            }
        }

        public static string str4113
        {
            get
            {
                return ResourceManager.GetString("str4113", _resourceCulture);
            }
        }

        public static string str4114
        {
            get
            {
                return ResourceManager.GetString("str4114", _resourceCulture);
            }
        }

        public static string str4115
        {
            get
            {
                return ResourceManager.GetString("str4115", _resourceCulture);
            }
        }

        public static string str4116
        {
            get
            {
                return ResourceManager.GetString("str4116", _resourceCulture);
            }
        }

        public static string str4117
        {
            get
            {
                return ResourceManager.GetString("str4117", _resourceCulture);
            }
        }

        public static string str4118
        {
            get
            {
                return ResourceManager.GetString("str4118", _resourceCulture);
            }
        }

        public static string str4119
        {
            get
            {
                return ResourceManager.GetString("str4119", _resourceCulture);
            }
        }

        public static string str4120
        {
            get
            {
                return ResourceManager.GetString("str4120", _resourceCulture);
            }
        }

        public static string str4121
        {
            get
            {
                return ResourceManager.GetString("str4121", _resourceCulture);
            }
        }

        public static string str4122
        {
            get
            {
                return ResourceManager.GetString("str4122", _resourceCulture);
            }
        }

        public static string str4123
        {
            get
            {
                return ResourceManager.GetString("str4123", _resourceCulture);
            }
        }

        public static string str4124
        {
            get
            {
                return ResourceManager.GetString("str4124", _resourceCulture);
            }
        }

        public static string str4125
        {
            get
            {
                return ResourceManager.GetString("str4125", _resourceCulture);
            }
        }

        public static string str4126
        {
            get
            {
                return ResourceManager.GetString("str4126", _resourceCulture);
            }
        }

        public static string str4127
        {
            get
            {
                return ResourceManager.GetString("str4127", _resourceCulture);
            }
        }

        public static string str4128
        {
            get
            {
                return ResourceManager.GetString("str4128", _resourceCulture);
            }
        }

        public static string str4129
        {
            get
            {
                return ResourceManager.GetString("str4129", _resourceCulture);
            }
        }

        public static string str4130
        {
            get
            {
                return ResourceManager.GetString("str4130", _resourceCulture);
            }
        }

        public static string str4131
        {
            get
            {
                return ResourceManager.GetString("str4131", _resourceCulture);
            }
        }

        public static string str4132
        {
            get
            {
                return ResourceManager.GetString("str4132", _resourceCulture);
            }
        }

        public static string str4133
        {
            get
            {
                return ResourceManager.GetString("str4133", _resourceCulture);
            }
        }

        public static string str4134
        {
            get
            {
                return ResourceManager.GetString("str4134", _resourceCulture);
            }
        }

        public static string str4135
        {
            get
            {
                return ResourceManager.GetString("str4135", _resourceCulture);
            }
        }

        public static string str4136
        {
            get
            {
                return ResourceManager.GetString("str4136", _resourceCulture);
            }
        }

        public static string str4137
        {
            get
            {
                return ResourceManager.GetString("str4137", _resourceCulture);
            }
        }

        public static string str4138
        {
            get
            {
                return ResourceManager.GetString("str4138", _resourceCulture);
            }
        }

        public static string str4139
        {
            get
            {
                return ResourceManager.GetString("str4139", _resourceCulture);
            }
        }

        public static string str4140
        {
            get
            {
                return ResourceManager.GetString("str4140", _resourceCulture);
            }
        }

        public static string str4141
        {
            get
            {
                return ResourceManager.GetString("str4141", _resourceCulture);
            }
        }

        public static string str4142
        {
            get
            {
                return ResourceManager.GetString("str4142", _resourceCulture);
            }
        }

        public static string str4143
        {
            get
            {
                return ResourceManager.GetString("str4143", _resourceCulture);
            }
        }

        public static string str4144
        {
            get
            {
                return ResourceManager.GetString("str4144", _resourceCulture);
            }
        }

        public static string str4145
        {
            get
            {
                return ResourceManager.GetString("str4145", _resourceCulture);
            }
        }

        public static string str4146
        {
            get
            {
                return ResourceManager.GetString("str4146", _resourceCulture);
            }
        }

        public static string str4147
        {
            get
            {
                return ResourceManager.GetString("str4147", _resourceCulture);
            }
        }

        public static string str4148
        {
            get
            {
                return ResourceManager.GetString("str4148", _resourceCulture);
            }
        }

        public static string str4149
        {
            get
            {
                return ResourceManager.GetString("str4149", _resourceCulture);
            }
        }

        public static string str4150
        {
            get
            {
                return ResourceManager.GetString("str4150", _resourceCulture);
            }
        }

        public static string str4151
        {
            get
            {
                return ResourceManager.GetString("str4151", _resourceCulture);
            }
        }

        public static string str4152
        {
            get
            {
                return ResourceManager.GetString("str4152", _resourceCulture);
            }
        }

        public static string str4153
        {
            get
            {
                return ResourceManager.GetString("str4153", _resourceCulture);
            }
        }

        public static string str4154
        {
            get
            {
                return ResourceManager.GetString("str4154", _resourceCulture);
            }
        }

        public static string str4155
        {
            get
            {
                return ResourceManager.GetString("str4155", _resourceCulture);
            }
        }

        public static string str4156
        {
            get
            {
                return ResourceManager.GetString("str4156", _resourceCulture);
            }
        }

        public static string str4157
        {
            get
            {
                return ResourceManager.GetString("str4157", _resourceCulture);
            }
        }

        public static string str4158
        {
            get
            {
                return ResourceManager.GetString("str4158", _resourceCulture);
            }
        }

        public static string str4159
        {
            get
            {
                return ResourceManager.GetString("str4159", _resourceCulture);
            }
        }

        public static string str4160
        {
            get
            {
                return ResourceManager.GetString("str4160", _resourceCulture);
            }
        }

        public static string str4161
        {
            get
            {
                return ResourceManager.GetString("str4161", _resourceCulture);
            }
        }

        public static string str4162
        {
            get
            {
                return ResourceManager.GetString("str4162", _resourceCulture);
            }
        }

        public static string str4163
        {
            get
            {
                return ResourceManager.GetString("str4163", _resourceCulture);
            }
        }

        public static string str4164
        {
            get
            {
                return ResourceManager.GetString("str4164", _resourceCulture);
            }
        }

        public static string str4165
        {
            get
            {
                return ResourceManager.GetString("str4165", _resourceCulture);
            }
        }

        public static string str4166
        {
            get
            {
                return ResourceManager.GetString("str4166", _resourceCulture);
            }
        }

        public static string str4167
        {
            get
            {
                return ResourceManager.GetString("str4167", _resourceCulture);
            }
        }

        public static string str4168
        {
            get
            {
                return ResourceManager.GetString("str4168", _resourceCulture);
            }
        }

        public static string str4169
        {
            get
            {
                return ResourceManager.GetString("str4169", _resourceCulture);
            }
        }

        public static string str4170
        {
            get
            {
                return ResourceManager.GetString("str4170", _resourceCulture);
            }
        }

        public static string str4171
        {
            get
            {
                return ResourceManager.GetString("str4171", _resourceCulture);
            }
        }

        public static string str4172
        {
            get
            {
                return ResourceManager.GetString("str4172", _resourceCulture);
            }
        }

        public static string str4173
        {
            get
            {
                return ResourceManager.GetString("str4173", _resourceCulture);
            }
        }

        public static string str4174
        {
            get
            {
                return ResourceManager.GetString("str4174", _resourceCulture);
            }
        }

        public static string str4175
        {
            get
            {
                return ResourceManager.GetString("str4175", _resourceCulture);
            }
        }

        public static string str4176
        {
            get
            {
                return ResourceManager.GetString("str4176", _resourceCulture);
            }
        }

        public static string str4177
        {
            get
            {
                return ResourceManager.GetString("str4177", _resourceCulture);
            }
        }

        public static string str4178
        {
            get
            {
                return ResourceManager.GetString("str4178", _resourceCulture);
            }
        }

        public static string str4179
        {
            get
            {
                return ResourceManager.GetString("str4179", _resourceCulture);
            }
        }

        public static string str4180
        {
            get
            {
                return ResourceManager.GetString("str4180", _resourceCulture);
            }
        }

        public static string str4181
        {
            get
            {
                return ResourceManager.GetString("str4181", _resourceCulture);
            }
        }

        public static string str4182
        {
            get
            {
                return ResourceManager.GetString("str4182", _resourceCulture);
            }
        }

        public static string str4183
        {
            get
            {
                return ResourceManager.GetString("str4183", _resourceCulture);
            }
        }

        public static string str4184
        {
            get
            {
                return ResourceManager.GetString("str4184", _resourceCulture);
            }
        }

        public static string str4185
        {
            get
            {
                return ResourceManager.GetString("str4185", _resourceCulture);
            }
        }

        public static string str4186
        {
            get
            {
                return ResourceManager.GetString("str4186", _resourceCulture);
            }
        }

        public static string str4187
        {
            get
            {
                return ResourceManager.GetString("str4187", _resourceCulture);
            }
        }

        public static string Str4188
        {
            get
            {
                return ResourceManager.GetString("Str4188", _resourceCulture);
            }
        }

        public static string str4189
        {
            get
            {
                return ResourceManager.GetString("str4189", _resourceCulture);
            }
        }

        public static string str4190
        {
            get
            {
                return ResourceManager.GetString("str4190", _resourceCulture);
            }
        }

        public static string str4191
        {
            get
            {
                return ResourceManager.GetString("str4191", _resourceCulture);
            }
        }

        public static string str4192
        {
            get
            {
                return ResourceManager.GetString("str4192", _resourceCulture);
            }
        }

        public static string str4193
        {
            get
            {
                return ResourceManager.GetString("str4193", _resourceCulture);
            }
        }

        public static string str4194
        {
            get
            {
                return ResourceManager.GetString("str4194", _resourceCulture);
            }
        }

        public static string str4195
        {
            get
            {
                return ResourceManager.GetString("str4195", _resourceCulture);
            }
        }

        public static string str4196
        {
            get
            {
                return ResourceManager.GetString("str4196", _resourceCulture);
            }
        }

        public static string str4197
        {
            get
            {
                return ResourceManager.GetString("str4197", _resourceCulture);
            }
        }

        public static string str4198
        {
            get
            {
                return ResourceManager.GetString("str4198", _resourceCulture);
            }
        }

        public static string str4199
        {
            get
            {
                return ResourceManager.GetString("str4199", _resourceCulture);
            }
        }

        public static string str4200
        {
            get
            {
                return ResourceManager.GetString("str4200", _resourceCulture);
            }
        }

        public static string str4201
        {
            get
            {
                return ResourceManager.GetString("str4201", _resourceCulture);
            }
        }

        public static string str4202
        {
            get
            {
                return ResourceManager.GetString("str4202", _resourceCulture);
            }
        }

        public static string str4203
        {
            get
            {
                return ResourceManager.GetString("str4203", _resourceCulture);
            }
        }

        public static string str4204
        {
            get
            {
                return ResourceManager.GetString("str4204", _resourceCulture);
            }
        }

        public static string str4205
        {
            get
            {
                return ResourceManager.GetString("str4205", _resourceCulture);
            }
        }

        public static string str4206
        {
            get
            {
                return ResourceManager.GetString("str4206", _resourceCulture);
            }
        }

        public static string str4207
        {
            get
            {
                return ResourceManager.GetString("str4207", _resourceCulture);
            }
        }

        public static string str4208
        {
            get
            {
                return ResourceManager.GetString("str4208", _resourceCulture);
            }
        }

        public static string str4209
        {
            get
            {
                return ResourceManager.GetString("str4209", _resourceCulture);
            }
        }

        public static string str4210
        {
            get
            {
                return ResourceManager.GetString("str4210", _resourceCulture);
            }
        }

        public static string str4211
        {
            get
            {
                return ResourceManager.GetString("str4211", _resourceCulture);
            }
        }

        public static string str4212
        {
            get
            {
                return ResourceManager.GetString("str4212", _resourceCulture);
            }
        }

        public static string str4213
        {
            get
            {
                return ResourceManager.GetString("str4213", _resourceCulture);
            }
        }

        public static string str4214
        {
            get
            {
                return ResourceManager.GetString("str4214", _resourceCulture);
            }
        }

        public static string str4215
        {
            get
            {
                return ResourceManager.GetString("str4215", _resourceCulture);
            }
        }

        public static string str4216
        {
            get
            {
                return ResourceManager.GetString("str4216", _resourceCulture);
            }
        }

        public static string str4217
        {
            get
            {
                return ResourceManager.GetString("str4217", _resourceCulture);
            }
        }

        public static string str4218
        {
            get
            {
                return ResourceManager.GetString("str4218", _resourceCulture);
            }
        }

        public static string str4219
        {
            get
            {
                return ResourceManager.GetString("str4219", _resourceCulture);
            }
        }

        public static string str4220
        {
            get
            {
                return ResourceManager.GetString("str4220", _resourceCulture);
            }
        }

        public static string str4221
        {
            get
            {
                return ResourceManager.GetString("str4221", _resourceCulture);
            }
        }

        public static string str4222
        {
            get
            {
                return ResourceManager.GetString("str4222", _resourceCulture);
            }
        }

        public static string str4223
        {
            get
            {
                return ResourceManager.GetString("str4223", _resourceCulture);
            }
        }

        public static string str4259
        {
            get
            {
                return ResourceManager.GetString("str4259", _resourceCulture);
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

        public static string str61442
        {
            get
            {
                return ResourceManager.GetString("str61442", _resourceCulture);
            }
        }

        public static string str61443
        {
            get
            {
                return ResourceManager.GetString("str61443", _resourceCulture);
            }
        }

        public static string str61444
        {
            get
            {
                return ResourceManager.GetString("str61444", _resourceCulture);
            }
        }

        public static string str61445
        {
            get
            {
                return ResourceManager.GetString("str61445", _resourceCulture);
            }
        }

        public static string str61446
        {
            get
            {
                return ResourceManager.GetString("str61446", _resourceCulture);
            }
        }

        public static string str61447
        {
            get
            {
                return ResourceManager.GetString("str61447", _resourceCulture);
            }
        }

        public static string str61448
        {
            get
            {
                return ResourceManager.GetString("str61448", _resourceCulture);
            }
        }

        public static string str61449
        {
            get
            {
                return ResourceManager.GetString("str61449", _resourceCulture);
            }
        }

        public static string str61450
        {
            get
            {
                return ResourceManager.GetString("str61450", _resourceCulture);
            }
        }

        public static string str61451
        {
            get
            {
                return ResourceManager.GetString("str61451", _resourceCulture);
            }
        }

        public static string str61452
        {
            get
            {
                return ResourceManager.GetString("str61452", _resourceCulture);
            }
        }

        public static string str61453
        {
            get
            {
                return ResourceManager.GetString("str61453", _resourceCulture);
            }
        }

        public static string str61454
        {
            get
            {
                return ResourceManager.GetString("str61454", _resourceCulture);
            }
        }

        public static string str61455
        {
            get
            {
                return ResourceManager.GetString("str61455", _resourceCulture);
            }
        }

        public static string str61456
        {
            get
            {
                return ResourceManager.GetString("str61456", _resourceCulture);
            }
        }

        public static string str61457
        {
            get
            {
                return ResourceManager.GetString("str61457", _resourceCulture);
            }
        }

        public static string str61458
        {
            get
            {
                return ResourceManager.GetString("str61458", _resourceCulture);
            }
        }

        public static string str61459
        {
            get
            {
                return ResourceManager.GetString("str61459", _resourceCulture);
            }
        }

        public static string str65535
        {
            get
            {
                return ResourceManager.GetString("str65535", _resourceCulture);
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

        public static string str8253
        {
            get
            {
                return ResourceManager.GetString("str8253", _resourceCulture);
            }
        }

        public static string str8254
        {
            get
            {
                return ResourceManager.GetString("str8254", _resourceCulture);
            }
        }

        public static string str8255
        {
            get
            {
                return ResourceManager.GetString("str8255", _resourceCulture);
            }
        }

        public static string str8256
        {
            get
            {
                return ResourceManager.GetString("str8256", _resourceCulture);
            }
        }

        public static string str8257
        {
            get
            {
                return ResourceManager.GetString("str8257", _resourceCulture);
            }
        }

        public static string str8258
        {
            get
            {
                return ResourceManager.GetString("str8258", _resourceCulture);
            }
        }

        public static string str8259
        {
            get
            {
                return ResourceManager.GetString("str8259", _resourceCulture);
            }
        }

        public static string str8260
        {
            get
            {
                return ResourceManager.GetString("str8260", _resourceCulture);
            }
        }

        public static string str8261
        {
            get
            {
                return ResourceManager.GetString("str8261", _resourceCulture);
            }
        }

        public static string str8262
        {
            get
            {
                return ResourceManager.GetString("str8262", _resourceCulture);
            }
        }

        public static string str8263
        {
            get
            {
                return ResourceManager.GetString("str8263", _resourceCulture);
            }
        }

        public static string str8264
        {
            get
            {
                return ResourceManager.GetString("str8264", _resourceCulture);
            }
        }

        public static string str8265
        {
            get
            {
                return ResourceManager.GetString("str8265", _resourceCulture);
            }
        }

        public static string str8266
        {
            get
            {
                return ResourceManager.GetString("str8266", _resourceCulture);
            }
        }

        public static string str8267
        {
            get
            {
                return ResourceManager.GetString("str8267", _resourceCulture);
            }
        }

        public static string str8268
        {
            get
            {
                return ResourceManager.GetString("str8268", _resourceCulture);
            }
        }

        public static string str8269
        {
            get
            {
                return ResourceManager.GetString("str8269", _resourceCulture);
            }
        }

        public static string str8270
        {
            get
            {
                return ResourceManager.GetString("str8270", _resourceCulture);
            }
        }

        public static string str8271
        {
            get
            {
                return ResourceManager.GetString("str8271", _resourceCulture);
            }
        }

        public static string str8272
        {
            get
            {
                return ResourceManager.GetString("str8272", _resourceCulture);
            }
        }

        public static string str8273
        {
            get
            {
                return ResourceManager.GetString("str8273", _resourceCulture);
            }
        }

        public static string str8274
        {
            get
            {
                return ResourceManager.GetString("str8274", _resourceCulture);
            }
        }

        public static string str8275
        {
            get
            {
                return ResourceManager.GetString("str8275", _resourceCulture);
            }
        }

        public static string str8276
        {
            get
            {
                return ResourceManager.GetString("str8276", _resourceCulture);
            }
        }

        public static string str8277
        {
            get
            {
                return ResourceManager.GetString("str8277", _resourceCulture);
            }
        }

        public static string str8278
        {
            get
            {
                return ResourceManager.GetString("str8278", _resourceCulture);
            }
        }

        public static string str8279
        {
            get
            {
                return ResourceManager.GetString("str8279", _resourceCulture);
            }
        }

        public static string str8280
        {
            get
            {
                return ResourceManager.GetString("str8280", _resourceCulture);
            }
        }

        public static string str8281
        {
            get
            {
                return ResourceManager.GetString("str8281", _resourceCulture);
            }
        }

        public static string str8282
        {
            get
            {
                return ResourceManager.GetString("str8282", _resourceCulture);
            }
        }

        public static string str8283
        {
            get
            {
                return ResourceManager.GetString("str8283", _resourceCulture);
            }
        }

        public static string str8284
        {
            get
            {
                return ResourceManager.GetString("str8284", _resourceCulture);
            }
        }

        public static string str8285
        {
            get
            {
                return ResourceManager.GetString("str8285", _resourceCulture);
            }
        }

        public static string str8286
        {
            get
            {
                return ResourceManager.GetString("str8286", _resourceCulture);
            }
        }

        public static string str8287
        {
            get
            {
                return ResourceManager.GetString("str8287", _resourceCulture);
            }
        }

        public static string str8288
        {
            get
            {
                return ResourceManager.GetString("str8288", _resourceCulture);
            }
        }

        public static string str8289
        {
            get
            {
                return ResourceManager.GetString("str8289", _resourceCulture);
            }
        }

        public static string str8290
        {
            get
            {
                return ResourceManager.GetString("str8290", _resourceCulture);
            }
        }

        public static string str8291
        {
            get
            {
                return ResourceManager.GetString("str8291", _resourceCulture);
            }
        }

        public static string str8292
        {
            get
            {
                return ResourceManager.GetString("str8292", _resourceCulture);
            }
        }

        public static string str8293
        {
            get
            {
                return ResourceManager.GetString("str8293", _resourceCulture);
            }
        }

        public static string str8294
        {
            get
            {
                return ResourceManager.GetString("str8294", _resourceCulture);
            }
        }

        public static string str8295
        {
            get
            {
                return ResourceManager.GetString("str8295", _resourceCulture);
            }
        }

        public static string str8296
        {
            get
            {
                return ResourceManager.GetString("str8296", _resourceCulture);
            }
        }

        public static string str8297
        {
            get
            {
                return ResourceManager.GetString("str8297", _resourceCulture);
            }
        }

        public static string str8298
        {
            get
            {
                return ResourceManager.GetString("str8298", _resourceCulture);
            }
        }

        public static string str8299
        {
            get
            {
                return ResourceManager.GetString("str8299", _resourceCulture);
            }
        }

        public static string str8300
        {
            get
            {
                return ResourceManager.GetString("str8300", _resourceCulture);
            }
        }

        public static string str8301
        {
            get
            {
                return ResourceManager.GetString("str8301", _resourceCulture);
            }
        }

        public static string str8302
        {
            get
            {
                return ResourceManager.GetString("str8302", _resourceCulture);
            }
        }

        public static string str8303
        {
            get
            {
                return ResourceManager.GetString("str8303", _resourceCulture);
            }
        }

        public static string str8304
        {
            get
            {
                return ResourceManager.GetString("str8304", _resourceCulture);
            }
        }

        public static string str8305
        {
            get
            {
                return ResourceManager.GetString("str8305", _resourceCulture);
            }
        }

        public static string str8306
        {
            get
            {
                return ResourceManager.GetString("str8306", _resourceCulture);
            }
        }

        public static string str8307
        {
            get
            {
                return ResourceManager.GetString("str8307", _resourceCulture);
            }
        }

        public static string str8308
        {
            get
            {
                return ResourceManager.GetString("str8308", _resourceCulture);
            }
        }

        public static string str8309
        {
            get
            {
                return ResourceManager.GetString("str8309", _resourceCulture);
            }
        }

        public static string str8310
        {
            get
            {
                return ResourceManager.GetString("str8310", _resourceCulture);
            }
        }

        public static string str8311
        {
            get
            {
                return ResourceManager.GetString("str8311", _resourceCulture);
            }
        }

        public static string str8312
        {
            get
            {
                return ResourceManager.GetString("str8312", _resourceCulture);
            }
        }

        public static string str8313
        {
            get
            {
                return ResourceManager.GetString("str8313", _resourceCulture);
            }
        }

        public static string str8314
        {
            get
            {
                return ResourceManager.GetString("str8314", _resourceCulture);
            }
        }

        public static string str8315
        {
            get
            {
                return ResourceManager.GetString("str8315", _resourceCulture);
            }
        }

        public static string str8316
        {
            get
            {
                return ResourceManager.GetString("str8316", _resourceCulture);
            }
        }

        public static string str8317
        {
            get
            {
                return ResourceManager.GetString("str8317", _resourceCulture);
            }
        }

        public static string str8318
        {
            get
            {
                return ResourceManager.GetString("str8318", _resourceCulture);
            }
        }

        public static string str8319
        {
            get
            {
                return ResourceManager.GetString("str8319", _resourceCulture);
            }
        }

        public static string str8320
        {
            get
            {
                return ResourceManager.GetString("str8320", _resourceCulture);
            }
        }

        public static string str8321
        {
            get
            {
                return ResourceManager.GetString("str8321", _resourceCulture);
            }
        }

        public static string str8322
        {
            get
            {
                return ResourceManager.GetString("str8322", _resourceCulture);
            }
        }

        public static string str8323
        {
            get
            {
                return ResourceManager.GetString("str8323", _resourceCulture);
            }
        }

        public static string str8324
        {
            get
            {
                return ResourceManager.GetString("str8324", _resourceCulture);
            }
        }

        public static string str8325
        {
            get
            {
                return ResourceManager.GetString("str8325", _resourceCulture);
            }
        }

        public static string str8326
        {
            get
            {
                return ResourceManager.GetString("str8326", _resourceCulture);
            }
        }

        public static string str8327
        {
            get
            {
                return ResourceManager.GetString("str8327", _resourceCulture);
            }
        }

        public static string str8328
        {
            get
            {
                return ResourceManager.GetString("str8328", _resourceCulture);
            }
        }

        public static string str8329
        {
            get
            {
                return ResourceManager.GetString("str8329", _resourceCulture);
            }
        }

        public static string str8330
        {
            get
            {
                return ResourceManager.GetString("str8330", _resourceCulture);
            }
        }

        public static string str8331
        {
            get
            {
                return ResourceManager.GetString("str8331", _resourceCulture);
            }
        }

        public static string str8332
        {
            get
            {
                return ResourceManager.GetString("str8332", _resourceCulture);
            }
        }

        public static string str8333
        {
            get
            {
                return ResourceManager.GetString("str8333", _resourceCulture);
            }
        }

        public static string str8334
        {
            get
            {
                return ResourceManager.GetString("str8334", _resourceCulture);
            }
        }

        public static string str8335
        {
            get
            {
                return ResourceManager.GetString("str8335", _resourceCulture);
            }
        }

        public static string str8336
        {
            get
            {
                return ResourceManager.GetString("str8336", _resourceCulture);
            }
        }

        public static string str8337
        {
            get
            {
                return ResourceManager.GetString("str8337", _resourceCulture);
            }
        }

        public static string str8338
        {
            get
            {
                return ResourceManager.GetString("str8338", _resourceCulture);
            }
        }

        public static string str8339
        {
            get
            {
                return ResourceManager.GetString("str8339", _resourceCulture);
            }
        }

        public static string str8340
        {
            get
            {
                return ResourceManager.GetString("str8340", _resourceCulture);
            }
        }

        public static string str8341
        {
            get
            {
                return ResourceManager.GetString("str8341", _resourceCulture);
            }
        }

        public static string str8342
        {
            get
            {
                return ResourceManager.GetString("str8342", _resourceCulture);
            }
        }

        public static string str8343
        {
            get
            {
                return ResourceManager.GetString("str8343", _resourceCulture);
            }
        }

        public static string str8344
        {
            get
            {
                return ResourceManager.GetString("str8344", _resourceCulture);
            }
        }

        public static string str8345
        {
            get
            {
                return ResourceManager.GetString("str8345", _resourceCulture);
            }
        }

        public static string str8346
        {
            get
            {
                return ResourceManager.GetString("str8346", _resourceCulture);
            }
        }

        public static string str8347
        {
            get
            {
                return ResourceManager.GetString("str8347", _resourceCulture);
            }
        }

        public static string str8348
        {
            get
            {
                return ResourceManager.GetString("str8348", _resourceCulture);
            }
        }

        public static string str8349
        {
            get
            {
                return ResourceManager.GetString("str8349", _resourceCulture);
            }
        }

        public static string str8350
        {
            get
            {
                return ResourceManager.GetString("str8350", _resourceCulture);
            }
        }

        public static string str8351
        {
            get
            {
                return ResourceManager.GetString("str8351", _resourceCulture);
            }
        }

        public static string str8352
        {
            get
            {
                return ResourceManager.GetString("str8352", _resourceCulture);
            }
        }

        public static string str8353
        {
            get
            {
                return ResourceManager.GetString("str8353", _resourceCulture);
            }
        }

        public static string str8354
        {
            get
            {
                return ResourceManager.GetString("str8354", _resourceCulture);
            }
        }

        public static string str8355
        {
            get
            {
                return ResourceManager.GetString("str8355", _resourceCulture);
            }
        }

        public static string str8356
        {
            get
            {
                return ResourceManager.GetString("str8356", _resourceCulture);
            }
        }

        public static string str8357
        {
            get
            {
                return ResourceManager.GetString("str8357", _resourceCulture);
            }
        }

        public static string str8358
        {
            get
            {
                return ResourceManager.GetString("str8358", _resourceCulture);
            }
        }

        public static string str8359
        {
            get
            {
                return ResourceManager.GetString("str8359", _resourceCulture);
            }
        }

        public static string str8360
        {
            get
            {
                return ResourceManager.GetString("str8360", _resourceCulture);
            }
        }

        public static string str8361
        {
            get
            {
                return ResourceManager.GetString("str8361", _resourceCulture);
            }
        }

        public static string str8362
        {
            get
            {
                return ResourceManager.GetString("str8362", _resourceCulture);
            }
        }

        public static string str8363
        {
            get
            {
                return ResourceManager.GetString("str8363", _resourceCulture);
            }
        }

        public static string str8364
        {
            get
            {
                return ResourceManager.GetString("str8364", _resourceCulture);
            }
        }

        public static string str8365
        {
            get
            {
                return ResourceManager.GetString("str8365", _resourceCulture);
            }
        }

        public static string str8366
        {
            get
            {
                return ResourceManager.GetString("str8366", _resourceCulture);
            }
        }

        public static string str8367
        {
            get
            {
                return ResourceManager.GetString("str8367", _resourceCulture);
            }
        }

        public static string str8368
        {
            get
            {
                return ResourceManager.GetString("str8368", _resourceCulture);
            }
        }

        public static string str8372
        {
            get
            {
                return ResourceManager.GetString("str8372", _resourceCulture);
            }
        }

        public static string str8373
        {
            get
            {
                return ResourceManager.GetString("str8373", _resourceCulture);
            }
        }

        public static string str8374
        {
            get
            {
                return ResourceManager.GetString("str8374", _resourceCulture);
            }
        }

        public static string str8375
        {
            get
            {
                return ResourceManager.GetString("str8375", _resourceCulture);
            }
        }

        public static string str8376
        {
            get
            {
                return ResourceManager.GetString("str8376", _resourceCulture);
            }
        }

        public static string str8377
        {
            get
            {
                return ResourceManager.GetString("str8377", _resourceCulture);
            }
        }

        public static string str8378
        {
            get
            {
                return ResourceManager.GetString("str8378", _resourceCulture);
            }
        }

        public static string str8379
        {
            get
            {
                return ResourceManager.GetString("str8379", _resourceCulture);
            }
        }

        public static string str8380
        {
            get
            {
                return ResourceManager.GetString("str8380", _resourceCulture);
            }
        }

        public static string str8381
        {
            get
            {
                return ResourceManager.GetString("str8381", _resourceCulture);
            }
        }

        public static string str8382
        {
            get
            {
                return ResourceManager.GetString("str8382", _resourceCulture);
            }
        }

        public static string str8383
        {
            get
            {
                return ResourceManager.GetString("str8383", _resourceCulture);
            }
        }

        public static string str8384
        {
            get
            {
                return ResourceManager.GetString("str8384", _resourceCulture);
            }
        }

        public static string str8388
        {
            get
            {
                return ResourceManager.GetString("str8388", _resourceCulture);
            }
        }

        public static string str8389
        {
            get
            {
                return ResourceManager.GetString("str8389", _resourceCulture);
            }
        }

        public static string str8390
        {
            get
            {
                return ResourceManager.GetString("str8390", _resourceCulture);
            }
        }

        public static string str8391
        {
            get
            {
                return ResourceManager.GetString("str8391", _resourceCulture);
            }
        }

        public static string str8392
        {
            get
            {
                return ResourceManager.GetString("str8392", _resourceCulture);
            }
        }

        public static string str8393
        {
            get
            {
                return ResourceManager.GetString("str8393", _resourceCulture);
            }
        }

        public static string str8394
        {
            get
            {
                return ResourceManager.GetString("str8394", _resourceCulture);
            }
        }

        public static string str8395
        {
            get
            {
                return ResourceManager.GetString("str8395", _resourceCulture);
            }
        }

        public static string str8396
        {
            get
            {
                return ResourceManager.GetString("str8396", _resourceCulture);
            }
        }

        public static string str8397
        {
            get
            {
                return ResourceManager.GetString("str8397", _resourceCulture);
            }
        }

        public static string str8398
        {
            get
            {
                return ResourceManager.GetString("str8398", _resourceCulture);
            }
        }

        public static string str8399
        {
            get
            {
                return ResourceManager.GetString("str8399", _resourceCulture);
            }
        }

        public static string str8400
        {
            get
            {
                return ResourceManager.GetString("str8400", _resourceCulture);
            }
        }

        public static string str8401
        {
            get
            {
                return ResourceManager.GetString("str8401", _resourceCulture);
            }
        }

        public static string str8402
        {
            get
            {
                return ResourceManager.GetString("str8402", _resourceCulture);
            }
        }

        public static string str8403
        {
            get
            {
                return ResourceManager.GetString("str8403", _resourceCulture);
            }
        }

        public static string str8404
        {
            get
            {
                return ResourceManager.GetString("str8404", _resourceCulture);
            }
        }

        public static string str8405
        {
            get
            {
                return ResourceManager.GetString("str8405", _resourceCulture);
            }
        }

        public static string str8406
        {
            get
            {
                return ResourceManager.GetString("str8406", _resourceCulture);
            }
        }

        public static string str8407
        {
            get
            {
                return ResourceManager.GetString("str8407", _resourceCulture);
            }
        }

        public static string str8408
        {
            get
            {
                return ResourceManager.GetString("str8408", _resourceCulture);
            }
        }

        public static string str8409
        {
            get
            {
                return ResourceManager.GetString("str8409", _resourceCulture);
            }
        }

        public static string str8410
        {
            get
            {
                return ResourceManager.GetString("str8410", _resourceCulture);
            }
        }

        public static string str8411
        {
            get
            {
                return ResourceManager.GetString("str8411", _resourceCulture);
            }
        }

        public static string str8412
        {
            get
            {
                return ResourceManager.GetString("str8412", _resourceCulture);
            }
        }

        public static string str8413
        {
            get
            {
                return ResourceManager.GetString("str8413", _resourceCulture);
            }
        }

        public static string str8414
        {
            get
            {
                return ResourceManager.GetString("str8414", _resourceCulture);
            }
        }

        public static string str8415
        {
            get
            {
                return ResourceManager.GetString("str8415", _resourceCulture);
            }
        }

        public static string str8416
        {
            get
            {
                return ResourceManager.GetString("str8416", _resourceCulture);
            }
        }

        public static string str8417
        {
            get
            {
                return ResourceManager.GetString("str8417", _resourceCulture);
            }
        }

        public static string str8418
        {
            get
            {
                return ResourceManager.GetString("str8418", _resourceCulture);
            }
        }

        public static string str8419
        {
            get
            {
                return ResourceManager.GetString("str8419", _resourceCulture);
            }
        }

        public static string str8420
        {
            get
            {
                return ResourceManager.GetString("str8420", _resourceCulture);
            }
        }

        public static string str8421
        {
            get
            {
                return ResourceManager.GetString("str8421", _resourceCulture);
            }
        }

        public static string str8422
        {
            get
            {
                return ResourceManager.GetString("str8422", _resourceCulture);
            }
        }

        public static string str8423
        {
            get
            {
                return ResourceManager.GetString("str8423", _resourceCulture);
            }
        }

        public static string str8424
        {
            get
            {
                return ResourceManager.GetString("str8424", _resourceCulture);
            }
        }

        public static string str8425
        {
            get
            {
                return ResourceManager.GetString("str8425", _resourceCulture);
            }
        }

        public static string str8426
        {
            get
            {
                return ResourceManager.GetString("str8426", _resourceCulture);
            }
        }

        public static string str8427
        {
            get
            {
                return ResourceManager.GetString("str8427", _resourceCulture);
            }
        }

        public static string str8428
        {
            get
            {
                return ResourceManager.GetString("str8428", _resourceCulture);
            }
        }

        public static string str8429
        {
            get
            {
                return ResourceManager.GetString("str8429", _resourceCulture);
            }
        }

        public static string str8430
        {
            get
            {
                return ResourceManager.GetString("str8430", _resourceCulture);
            }
        }

        public static string str8431
        {
            get
            {
                return ResourceManager.GetString("str8431", _resourceCulture);
            }
        }

        public static string str8432
        {
            get
            {
                return ResourceManager.GetString("str8432", _resourceCulture);
            }
        }

        public static string str8433
        {
            get
            {
                return ResourceManager.GetString("str8433", _resourceCulture);
            }
        }

        public static string str8434
        {
            get
            {
                return ResourceManager.GetString("str8434", _resourceCulture);
            }
        }

        public static string str8435
        {
            get
            {
                return ResourceManager.GetString("str8435", _resourceCulture);
            }
        }

        public static string str8436
        {
            get
            {
                return ResourceManager.GetString("str8436", _resourceCulture);
            }
        }

        public static string str8437
        {
            get
            {
                return ResourceManager.GetString("str8437", _resourceCulture);
            }
        }

        public static string str8438
        {
            get
            {
                return ResourceManager.GetString("str8438", _resourceCulture);
            }
        }

        public static string str8439
        {
            get
            {
                return ResourceManager.GetString("str8439", _resourceCulture);
            }
        }

        public static string str8440
        {
            get
            {
                return ResourceManager.GetString("str8440", _resourceCulture);
            }
        }

        public static string str8441
        {
            get
            {
                return ResourceManager.GetString("str8441", _resourceCulture);
            }
        }

        public static string str8442
        {
            get
            {
                return ResourceManager.GetString("str8442", _resourceCulture);
            }
        }

        public static string str8443
        {
            get
            {
                return ResourceManager.GetString("str8443", _resourceCulture);
            }
        }

        public static string str8444
        {
            get
            {
                return ResourceManager.GetString("str8444", _resourceCulture);
            }
        }

        public static string str8445
        {
            get
            {
                return ResourceManager.GetString("str8445", _resourceCulture);
            }
        }

        public static string str8446
        {
            get
            {
                return ResourceManager.GetString("str8446", _resourceCulture);
            }
        }

        public static string str8447
        {
            get
            {
                return ResourceManager.GetString("str8447", _resourceCulture);
            }
        }

        public static string str8448
        {
            get
            {
                return ResourceManager.GetString("str8448", _resourceCulture);
            }
        }

        public static string str8449
        {
            get
            {
                return ResourceManager.GetString("str8449", _resourceCulture);
            }
        }

        public static string str8450
        {
            get
            {
                return ResourceManager.GetString("str8450", _resourceCulture);
            }
        }

        public static string str8451
        {
            get
            {
                return ResourceManager.GetString("str8451", _resourceCulture);
            }
        }

        public static string str8452
        {
            get
            {
                return ResourceManager.GetString("str8452", _resourceCulture);
            }
        }

        public static string str8453
        {
            get
            {
                return ResourceManager.GetString("str8453", _resourceCulture);
            }
        }

        public static string str8454
        {
            get
            {
                return ResourceManager.GetString("str8454", _resourceCulture);
            }
        }

        public static string str8455
        {
            get
            {
                return ResourceManager.GetString("str8455", _resourceCulture);
            }
        }

        public static string str8456
        {
            get
            {
                return ResourceManager.GetString("str8456", _resourceCulture);
            }
        }

        public static string str8457
        {
            get
            {
                return ResourceManager.GetString("str8457", _resourceCulture);
            }
        }

        public static string str8458
        {
            get
            {
                return ResourceManager.GetString("str8458", _resourceCulture);
            }
        }

        public static string str8459
        {
            get
            {
                return ResourceManager.GetString("str8459", _resourceCulture);
            }
        }

        public static string str8460
        {
            get
            {
                return ResourceManager.GetString("str8460", _resourceCulture);
            }
        }

        public static string str8461
        {
            get
            {
                return ResourceManager.GetString("str8461", _resourceCulture);
            }
        }

        public static string str8462
        {
            get
            {
                return ResourceManager.GetString("str8462", _resourceCulture);
            }
        }

        public static string str8463
        {
            get
            {
                return ResourceManager.GetString("str8463", _resourceCulture);
            }
        }

        public static string str8464
        {
            get
            {
                return ResourceManager.GetString("str8464", _resourceCulture);
            }
        }

        public static string str8465
        {
            get
            {
                return ResourceManager.GetString("str8465", _resourceCulture);
            }
        }

        public static string str8466
        {
            get
            {
                return ResourceManager.GetString("str8466", _resourceCulture);
            }
        }

        public static string str8467
        {
            get
            {
                return ResourceManager.GetString("str8467", _resourceCulture);
            }
        }

        public static string str8468
        {
            get
            {
                return ResourceManager.GetString("str8468", _resourceCulture);
            }
        }

        public static string str8469
        {
            get
            {
                return ResourceManager.GetString("str8469", _resourceCulture);
            }
        }

        public static string str8470
        {
            get
            {
                return ResourceManager.GetString("str8470", _resourceCulture);
            }
        }

        public static string str8471
        {
            get
            {
                return ResourceManager.GetString("str8471", _resourceCulture);
            }
        }

        public static string str8472
        {
            get
            {
                return ResourceManager.GetString("str8472", _resourceCulture);
            }
        }

        public static string str8473
        {
            get
            {
                return ResourceManager.GetString("str8473", _resourceCulture);
            }
        }

        public static string str8474
        {
            get
            {
                return ResourceManager.GetString("str8474", _resourceCulture);
            }
        }

        public static string str8475
        {
            get
            {
                return ResourceManager.GetString("str8475", _resourceCulture);
            }
        }

        public static string str8476
        {
            get
            {
                return ResourceManager.GetString("str8476", _resourceCulture);
            }
        }

        public static string str8477
        {
            get
            {
                return ResourceManager.GetString("str8477", _resourceCulture);
            }
        }

        public static string str8478
        {
            get
            {
                return ResourceManager.GetString("str8478", _resourceCulture);
            }
        }

        public static string str8479
        {
            get
            {
                return ResourceManager.GetString("str8479", _resourceCulture);
            }
        }

        public static string str8480
        {
            get
            {
                return ResourceManager.GetString("str8480", _resourceCulture);
            }
        }

        public static string str8481
        {
            get
            {
                return ResourceManager.GetString("str8481", _resourceCulture);
            }
        }

        public static string str8482
        {
            get
            {
                return ResourceManager.GetString("str8482", _resourceCulture);
            }
        }

        public static string str8483
        {
            get
            {
                return ResourceManager.GetString("str8483", _resourceCulture);
            }
        }

        public static string str8484
        {
            get
            {
                return ResourceManager.GetString("str8484", _resourceCulture);
            }
        }

        public static string str8485
        {
            get
            {
                return ResourceManager.GetString("str8485", _resourceCulture);
            }
        }

        public static string str8486
        {
            get
            {
                return ResourceManager.GetString("str8486", _resourceCulture);
            }
        }

        public static string str8487
        {
            get
            {
                return ResourceManager.GetString("str8487", _resourceCulture);
            }
        }

        public static string str8488
        {
            get
            {
                return ResourceManager.GetString("str8488", _resourceCulture);
            }
        }

        public static string str8489
        {
            get
            {
                return ResourceManager.GetString("str8489", _resourceCulture);
            }
        }

        public static string str8490
        {
            get
            {
                return ResourceManager.GetString("str8490", _resourceCulture);
            }
        }

        public static string str8491
        {
            get
            {
                return ResourceManager.GetString("str8491", _resourceCulture);
            }
        }

        public static string str8492
        {
            get
            {
                return ResourceManager.GetString("str8492", _resourceCulture);
            }
        }

        public static string str8493
        {
            get
            {
                return ResourceManager.GetString("str8493", _resourceCulture);
            }
        }

        public static string str8494
        {
            get
            {
                return ResourceManager.GetString("str8494", _resourceCulture);
            }
        }

        public static string str8495
        {
            get
            {
                return ResourceManager.GetString("str8495", _resourceCulture);
            }
        }

        public static string str8496
        {
            get
            {
                return ResourceManager.GetString("str8496", _resourceCulture);
            }
        }

        public static string str8497
        {
            get
            {
                return ResourceManager.GetString("str8497", _resourceCulture);
            }
        }

        public static string str8498
        {
            get
            {
                return ResourceManager.GetString("str8498", _resourceCulture);
            }
        }

        public static string str8499
        {
            get
            {
                return ResourceManager.GetString("str8499", _resourceCulture);
            }
        }

        public static string str8500
        {
            get
            {
                return ResourceManager.GetString("str8500", _resourceCulture);
            }
        }

        public static string str8501
        {
            get
            {
                return ResourceManager.GetString("str8501", _resourceCulture);
            }
        }

        public static string str8502
        {
            get
            {
                return ResourceManager.GetString("str8502", _resourceCulture);
            }
        }

        public static string str8503
        {
            get
            {
                return ResourceManager.GetString("str8503", _resourceCulture);
            }
        }

        public static string str8504
        {
            get
            {
                return ResourceManager.GetString("str8504", _resourceCulture);
            }
        }

        public static string str8507
        {
            get
            {
                return ResourceManager.GetString("str8507", _resourceCulture);
            }
        }

        public static string str8599
        {
            get
            {
                return ResourceManager.GetString("str8599", _resourceCulture);
            }
        }

        public static string str8600
        {
            get
            {
                return ResourceManager.GetString("str8600", _resourceCulture);
            }
        }

        public static string str8601
        {
            get
            {
                return ResourceManager.GetString("str8601", _resourceCulture);
            }
        }

        public static string str8602
        {
            get
            {
                return ResourceManager.GetString("str8602", _resourceCulture);
            }
        }

        public static string str8603
        {
            get
            {
                return ResourceManager.GetString("str8603", _resourceCulture);
            }
        }

        public static string str8604
        {
            get
            {
                return ResourceManager.GetString("str8604", _resourceCulture);
            }
        }

        public static string str8605
        {
            get
            {
                return ResourceManager.GetString("str8605", _resourceCulture);
            }
        }

        public static string str8606
        {
            get
            {
                return ResourceManager.GetString("str8606", _resourceCulture);
            }
        }

        public static string str8607
        {
            get
            {
                return ResourceManager.GetString("str8607", _resourceCulture);
            }
        }

        public static string str8608
        {
            get
            {
                return ResourceManager.GetString("str8608", _resourceCulture);
            }
        }

        public class ResourceNames
        {

            public const string str12288 = "str12288";

            public const string str12289 = "str12289";

            public const string str12290 = "str12290";

            public const string str12291 = "str12291";

            public const string str12292 = "str12292";

            public const string str12293 = "str12293";

            public const string str12294 = "str12294";

            public const string str12295 = "str12295";

            public const string str12296 = "str12296";

            public const string str12297 = "str12297";

            public const string str12298 = "str12298";

            public const string str12299 = "str12299";

            public const string str12300 = "str12300";

            public const string str12301 = "str12301";

            public const string str12302 = "str12302";

            public const string str12303 = "str12303";

            public const string str12304 = "str12304";

            public const string str12305 = "str12305";

            public const string str12306 = "str12306";

            public const string str12307 = "str12307";

            public const string str12308 = "str12308";

            public const string str12309 = "str12309";

            public const string str12310 = "str12310";

            public const string str12311 = "str12311";

            public const string str12312 = "str12312";

            public const string str12313 = "str12313";

            public const string str12314 = "str12314";

            public const string str12315 = "str12315";

            public const string str12316 = "str12316";

            public const string str12317 = "str12317";

            public const string str12318 = "str12318";

            public const string str12319 = "str12319";

            public const string str12320 = "str12320";

            public const string str12321 = "str12321";

            public const string str4096 = "str4096";

            public const string str40960 = "str40960";

            public const string str40961 = "str40961";

            public const string str40962 = "str40962";

            public const string str40963 = "str40963";

            public const string str40964 = "str40964";

            public const string str40965 = "str40965";

            public const string str40966 = "str40966";

            public const string str40967 = "str40967";

            public const string str40968 = "str40968";

            public const string str40969 = "str40969";

            public const string str4097 = "str4097";

            public const string str40970 = "str40970";

            public const string str40971 = "str40971";

            public const string str40972 = "str40972";

            public const string str40973 = "str40973";

            public const string str4098 = "str4098";

            public const string str4099 = "str4099";

            public const string str4100 = "str4100";

            public const string str4101 = "str4101";

            public const string str4102 = "str4102";

            public const string str4103 = "str4103";

            public const string str4104 = "str4104";

            public const string str4105 = "str4105";

            public const string str4106 = "str4106";

            public const string str4107 = "str4107";

            public const string str4108 = "str4108";

            public const string str4109 = "str4109";

            public const string str4110 = "str4110";

            public const string str4111 = "str4111";

            public const string str4112 = "str4112";

            public const string str4113 = "str4113";

            public const string str4114 = "str4114";

            public const string str4115 = "str4115";

            public const string str4116 = "str4116";

            public const string str4117 = "str4117";

            public const string str4118 = "str4118";

            public const string str4119 = "str4119";

            public const string str4120 = "str4120";

            public const string str4121 = "str4121";

            public const string str4122 = "str4122";

            public const string str4123 = "str4123";

            public const string str4124 = "str4124";

            public const string str4125 = "str4125";

            public const string str4126 = "str4126";

            public const string str4127 = "str4127";

            public const string str4128 = "str4128";

            public const string str4129 = "str4129";

            public const string str4130 = "str4130";

            public const string str4131 = "str4131";

            public const string str4132 = "str4132";

            public const string str4133 = "str4133";

            public const string str4134 = "str4134";

            public const string str4135 = "str4135";

            public const string str4136 = "str4136";

            public const string str4137 = "str4137";

            public const string str4138 = "str4138";

            public const string str4139 = "str4139";

            public const string str4140 = "str4140";

            public const string str4141 = "str4141";

            public const string str4142 = "str4142";

            public const string str4143 = "str4143";

            public const string str4144 = "str4144";

            public const string str4145 = "str4145";

            public const string str4146 = "str4146";

            public const string str4147 = "str4147";

            public const string str4148 = "str4148";

            public const string str4149 = "str4149";

            public const string str4150 = "str4150";

            public const string str4151 = "str4151";

            public const string str4152 = "str4152";

            public const string str4153 = "str4153";

            public const string str4154 = "str4154";

            public const string str4155 = "str4155";

            public const string str4156 = "str4156";

            public const string str4157 = "str4157";

            public const string str4158 = "str4158";

            public const string str4159 = "str4159";

            public const string str4160 = "str4160";

            public const string str4161 = "str4161";

            public const string str4162 = "str4162";

            public const string str4163 = "str4163";

            public const string str4164 = "str4164";

            public const string str4165 = "str4165";

            public const string str4166 = "str4166";

            public const string str4167 = "str4167";

            public const string str4168 = "str4168";

            public const string str4169 = "str4169";

            public const string str4170 = "str4170";

            public const string str4171 = "str4171";

            public const string str4172 = "str4172";

            public const string str4173 = "str4173";

            public const string str4174 = "str4174";

            public const string str4175 = "str4175";

            public const string str4176 = "str4176";

            public const string str4177 = "str4177";

            public const string str4178 = "str4178";

            public const string str4179 = "str4179";

            public const string str4180 = "str4180";

            public const string str4181 = "str4181";

            public const string str4182 = "str4182";

            public const string str4183 = "str4183";

            public const string str4184 = "str4184";

            public const string str4185 = "str4185";

            public const string str4186 = "str4186";

            public const string str4187 = "str4187";

            public const string Str4188 = "Str4188";

            public const string str4189 = "str4189";

            public const string str4190 = "str4190";

            public const string str4191 = "str4191";

            public const string str4192 = "str4192";

            public const string str4193 = "str4193";

            public const string str4194 = "str4194";

            public const string str4195 = "str4195";

            public const string str4196 = "str4196";

            public const string str4197 = "str4197";

            public const string str4198 = "str4198";

            public const string str4199 = "str4199";

            public const string str4200 = "str4200";

            public const string str4201 = "str4201";

            public const string str4202 = "str4202";

            public const string str4203 = "str4203";

            public const string str4204 = "str4204";

            public const string str4205 = "str4205";

            public const string str4206 = "str4206";

            public const string str4207 = "str4207";

            public const string str4208 = "str4208";

            public const string str4209 = "str4209";

            public const string str4210 = "str4210";

            public const string str4211 = "str4211";

            public const string str4212 = "str4212";

            public const string str4213 = "str4213";

            public const string str4214 = "str4214";

            public const string str4215 = "str4215";

            public const string str4216 = "str4216";

            public const string str4217 = "str4217";

            public const string str4218 = "str4218";

            public const string str4219 = "str4219";

            public const string str4220 = "str4220";

            public const string str4221 = "str4221";

            public const string str4222 = "str4222";

            public const string str4223 = "str4223";

            public const string str4259 = "str4259";

            public const string str61440 = "str61440";

            public const string str61441 = "str61441";

            public const string str61442 = "str61442";

            public const string str61443 = "str61443";

            public const string str61444 = "str61444";

            public const string str61445 = "str61445";

            public const string str61446 = "str61446";

            public const string str61447 = "str61447";

            public const string str61448 = "str61448";

            public const string str61449 = "str61449";

            public const string str61450 = "str61450";

            public const string str61451 = "str61451";

            public const string str61452 = "str61452";

            public const string str61453 = "str61453";

            public const string str61454 = "str61454";

            public const string str61455 = "str61455";

            public const string str61456 = "str61456";

            public const string str61457 = "str61457";

            public const string str61458 = "str61458";

            public const string str61459 = "str61459";

            public const string str65535 = "str65535";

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

            public const string str8253 = "str8253";

            public const string str8254 = "str8254";

            public const string str8255 = "str8255";

            public const string str8256 = "str8256";

            public const string str8257 = "str8257";

            public const string str8258 = "str8258";

            public const string str8259 = "str8259";

            public const string str8260 = "str8260";

            public const string str8261 = "str8261";

            public const string str8262 = "str8262";

            public const string str8263 = "str8263";

            public const string str8264 = "str8264";

            public const string str8265 = "str8265";

            public const string str8266 = "str8266";

            public const string str8267 = "str8267";

            public const string str8268 = "str8268";

            public const string str8269 = "str8269";

            public const string str8270 = "str8270";

            public const string str8271 = "str8271";

            public const string str8272 = "str8272";

            public const string str8273 = "str8273";

            public const string str8274 = "str8274";

            public const string str8275 = "str8275";

            public const string str8276 = "str8276";

            public const string str8277 = "str8277";

            public const string str8278 = "str8278";

            public const string str8279 = "str8279";

            public const string str8280 = "str8280";

            public const string str8281 = "str8281";

            public const string str8282 = "str8282";

            public const string str8283 = "str8283";

            public const string str8284 = "str8284";

            public const string str8285 = "str8285";

            public const string str8286 = "str8286";

            public const string str8287 = "str8287";

            public const string str8288 = "str8288";

            public const string str8289 = "str8289";

            public const string str8290 = "str8290";

            public const string str8291 = "str8291";

            public const string str8292 = "str8292";

            public const string str8293 = "str8293";

            public const string str8294 = "str8294";

            public const string str8295 = "str8295";

            public const string str8296 = "str8296";

            public const string str8297 = "str8297";

            public const string str8298 = "str8298";

            public const string str8299 = "str8299";

            public const string str8300 = "str8300";

            public const string str8301 = "str8301";

            public const string str8302 = "str8302";

            public const string str8303 = "str8303";

            public const string str8304 = "str8304";

            public const string str8305 = "str8305";

            public const string str8306 = "str8306";

            public const string str8307 = "str8307";

            public const string str8308 = "str8308";

            public const string str8309 = "str8309";

            public const string str8310 = "str8310";

            public const string str8311 = "str8311";

            public const string str8312 = "str8312";

            public const string str8313 = "str8313";

            public const string str8314 = "str8314";

            public const string str8315 = "str8315";

            public const string str8316 = "str8316";

            public const string str8317 = "str8317";

            public const string str8318 = "str8318";

            public const string str8319 = "str8319";

            public const string str8320 = "str8320";

            public const string str8321 = "str8321";

            public const string str8322 = "str8322";

            public const string str8323 = "str8323";

            public const string str8324 = "str8324";

            public const string str8325 = "str8325";

            public const string str8326 = "str8326";

            public const string str8327 = "str8327";

            public const string str8328 = "str8328";

            public const string str8329 = "str8329";

            public const string str8330 = "str8330";

            public const string str8331 = "str8331";

            public const string str8332 = "str8332";

            public const string str8333 = "str8333";

            public const string str8334 = "str8334";

            public const string str8335 = "str8335";

            public const string str8336 = "str8336";

            public const string str8337 = "str8337";

            public const string str8338 = "str8338";

            public const string str8339 = "str8339";

            public const string str8340 = "str8340";

            public const string str8341 = "str8341";

            public const string str8342 = "str8342";

            public const string str8343 = "str8343";

            public const string str8344 = "str8344";

            public const string str8345 = "str8345";

            public const string str8346 = "str8346";

            public const string str8347 = "str8347";

            public const string str8348 = "str8348";

            public const string str8349 = "str8349";

            public const string str8350 = "str8350";

            public const string str8351 = "str8351";

            public const string str8352 = "str8352";

            public const string str8353 = "str8353";

            public const string str8354 = "str8354";

            public const string str8355 = "str8355";

            public const string str8356 = "str8356";

            public const string str8357 = "str8357";

            public const string str8358 = "str8358";

            public const string str8359 = "str8359";

            public const string str8360 = "str8360";

            public const string str8361 = "str8361";

            public const string str8362 = "str8362";

            public const string str8363 = "str8363";

            public const string str8364 = "str8364";

            public const string str8365 = "str8365";

            public const string str8366 = "str8366";

            public const string str8367 = "str8367";

            public const string str8368 = "str8368";

            public const string str8372 = "str8372";

            public const string str8373 = "str8373";

            public const string str8374 = "str8374";

            public const string str8375 = "str8375";

            public const string str8376 = "str8376";

            public const string str8377 = "str8377";

            public const string str8378 = "str8378";

            public const string str8379 = "str8379";

            public const string str8380 = "str8380";

            public const string str8381 = "str8381";

            public const string str8382 = "str8382";

            public const string str8383 = "str8383";

            public const string str8384 = "str8384";

            public const string str8388 = "str8388";

            public const string str8389 = "str8389";

            public const string str8390 = "str8390";

            public const string str8391 = "str8391";

            public const string str8392 = "str8392";

            public const string str8393 = "str8393";

            public const string str8394 = "str8394";

            public const string str8395 = "str8395";

            public const string str8396 = "str8396";

            public const string str8397 = "str8397";

            public const string str8398 = "str8398";

            public const string str8399 = "str8399";

            public const string str8400 = "str8400";

            public const string str8401 = "str8401";

            public const string str8402 = "str8402";

            public const string str8403 = "str8403";

            public const string str8404 = "str8404";

            public const string str8405 = "str8405";

            public const string str8406 = "str8406";

            public const string str8407 = "str8407";

            public const string str8408 = "str8408";

            public const string str8409 = "str8409";

            public const string str8410 = "str8410";

            public const string str8411 = "str8411";

            public const string str8412 = "str8412";

            public const string str8413 = "str8413";

            public const string str8414 = "str8414";

            public const string str8415 = "str8415";

            public const string str8416 = "str8416";

            public const string str8417 = "str8417";

            public const string str8418 = "str8418";

            public const string str8419 = "str8419";

            public const string str8420 = "str8420";

            public const string str8421 = "str8421";

            public const string str8422 = "str8422";

            public const string str8423 = "str8423";

            public const string str8424 = "str8424";

            public const string str8425 = "str8425";

            public const string str8426 = "str8426";

            public const string str8427 = "str8427";

            public const string str8428 = "str8428";

            public const string str8429 = "str8429";

            public const string str8430 = "str8430";

            public const string str8431 = "str8431";

            public const string str8432 = "str8432";

            public const string str8433 = "str8433";

            public const string str8434 = "str8434";

            public const string str8435 = "str8435";

            public const string str8436 = "str8436";

            public const string str8437 = "str8437";

            public const string str8438 = "str8438";

            public const string str8439 = "str8439";

            public const string str8440 = "str8440";

            public const string str8441 = "str8441";

            public const string str8442 = "str8442";

            public const string str8443 = "str8443";

            public const string str8444 = "str8444";

            public const string str8445 = "str8445";

            public const string str8446 = "str8446";

            public const string str8447 = "str8447";

            public const string str8448 = "str8448";

            public const string str8449 = "str8449";

            public const string str8450 = "str8450";

            public const string str8451 = "str8451";

            public const string str8452 = "str8452";

            public const string str8453 = "str8453";

            public const string str8454 = "str8454";

            public const string str8455 = "str8455";

            public const string str8456 = "str8456";

            public const string str8457 = "str8457";

            public const string str8458 = "str8458";

            public const string str8459 = "str8459";

            public const string str8460 = "str8460";

            public const string str8461 = "str8461";

            public const string str8462 = "str8462";

            public const string str8463 = "str8463";

            public const string str8464 = "str8464";

            public const string str8465 = "str8465";

            public const string str8466 = "str8466";

            public const string str8467 = "str8467";

            public const string str8468 = "str8468";

            public const string str8469 = "str8469";

            public const string str8470 = "str8470";

            public const string str8471 = "str8471";

            public const string str8472 = "str8472";

            public const string str8473 = "str8473";

            public const string str8474 = "str8474";

            public const string str8475 = "str8475";

            public const string str8476 = "str8476";

            public const string str8477 = "str8477";

            public const string str8478 = "str8478";

            public const string str8479 = "str8479";

            public const string str8480 = "str8480";

            public const string str8481 = "str8481";

            public const string str8482 = "str8482";

            public const string str8483 = "str8483";

            public const string str8484 = "str8484";

            public const string str8485 = "str8485";

            public const string str8486 = "str8486";

            public const string str8487 = "str8487";

            public const string str8488 = "str8488";

            public const string str8489 = "str8489";

            public const string str8490 = "str8490";

            public const string str8491 = "str8491";

            public const string str8492 = "str8492";

            public const string str8493 = "str8493";

            public const string str8494 = "str8494";

            public const string str8495 = "str8495";

            public const string str8496 = "str8496";

            public const string str8497 = "str8497";

            public const string str8498 = "str8498";

            public const string str8499 = "str8499";

            public const string str8500 = "str8500";

            public const string str8501 = "str8501";

            public const string str8502 = "str8502";

            public const string str8503 = "str8503";

            public const string str8504 = "str8504";

            public const string str8507 = "str8507";

            public const string str8599 = "str8599";

            public const string str8600 = "str8600";

            public const string str8601 = "str8601";

            public const string str8602 = "str8602";

            public const string str8603 = "str8603";

            public const string str8604 = "str8604";

            public const string str8605 = "str8605";

            public const string str8606 = "str8606";

            public const string str8607 = "str8607";

            public const string str8608 = "str8608";

            public ResourceNames()
            {
            }
        }
    }
}
