using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;

namespace DebugDetection
{
    internal partial class StrongNameVerifier
    {
        /// <summary>
        /// Both bool parameters are marshalled as one byte each, to match the native signature's
        /// single-byte BOOLEAN type.
        /// </summary>
        [DllImport("mscoree.dll", EntryPoint = "StrongNameSignatureVerificationEx", CharSet = CharSet.Unicode)]
        internal static extern bool StrongNameSignatureVerificationEx([MarshalAs(UnmanagedType.LPWStr)]string filePath, [MarshalAs(UnmanagedType.U1)]bool forceVerification, [MarshalAs(UnmanagedType.U1)]ref bool wasVerified);

        /// <summary>
        /// The result is the null check turned into 0 or 1 and compared with a stored value, so
        /// what counts as a match is set by the embedded data, not by this line.
        /// </summary>
        private static bool IsMonoRuntime() { return (Type.GetType("Mono.Runtime") == null ? 1 : 0) == EmbeddedData.ReadInt32(242); }

        /// <summary>
        /// Throws if the signature check fails. Runtimes that pass the version gate and the
        /// IsMonoRuntime check go through the hosting interfaces. All others use
        /// VerifyWithLegacyApi.
        /// </summary>
        internal static void VerifyStrongName()
        {
            var expectedToken = "H1lrwz3o2bQ=";
            if ((int)Environment.Version.Major >= EmbeddedData.ReadInt32(246))
            {
                if (!IsMonoRuntime())
                {
                    ClrHostBridge.Verify(expectedToken);
                    return;
                }
            }
            VerifyWithLegacyApi(expectedToken);
        }

        /// <summary>
        /// Reaches the strong-name API through CLRCreateInstance, then ICLRMetaHost, then
        /// ICLRRuntimeInfo, and each step needs the COM object from the step before it.
        /// </summary>
        private class ClrHostBridge
        {
            [DllImport("mscoree.dll", EntryPoint = "CLRCreateInstance")]
            extern private static int CLRCreateInstance(ref Guid classId, ref Guid interfaceId, ref IntPtr instance);
            /// <summary>
            /// These GUIDs are read once, when the type is first used. Each one is 44 bytes of
            /// embedded data, so the offsets are 44 apart: 362, 406, 450 and so on.
            /// </summary>
            static Guid StrongNameClassId = ReadGuid(362);
            static Guid StrongNameInterfaceId = ReadGuid(406);
            static Guid MetaHostClassId = ReadGuid(450);
            static Guid MetaHostInterfaceId = ReadGuid(494);
            static Guid RuntimeInfoInterfaceId = ReadGuid(538);

            /// <summary>
            /// Every GUID field is stored as its own 4-byte int and then narrowed. Offset+0 gives
            /// the uint, +4 and +8 give the ushorts, and +12 to +40 give the eight bytes.
            /// </summary>
            private static Guid ReadGuid(int offset)
            {
                return new Guid((uint)EmbeddedData.ReadInt32(offset), (ushort)EmbeddedData.ReadInt32(offset + 4), (ushort)EmbeddedData.ReadInt32(offset + 8),
                    (byte)EmbeddedData.ReadInt32(offset + 12), (byte)EmbeddedData.ReadInt32(offset + 16), (byte)EmbeddedData.ReadInt32(offset + 20), (byte)EmbeddedData.ReadInt32(offset + 24),
                    (byte)EmbeddedData.ReadInt32(offset + 28), (byte)EmbeddedData.ReadInt32(offset + 32), (byte)EmbeddedData.ReadInt32(offset + 36), (byte)EmbeddedData.ReadInt32(offset + 40));
            }

            internal static void Verify(string expectedToken)
            {
                // The starting value of b decides the result if no later branch changes it.
                bool b = (byte)EmbeddedData.ReadInt32(310) != 0;
                Exception e = null;
                try
                {
                    // The token compare only runs for a non-null token longer than the stored
                    // length limit. A shorter token skips straight to the file check.
                    if (expectedToken != null && expectedToken.Length > EmbeddedData.ReadInt32(314))
                    {
                        byte[] tokenBytes = Convert.FromBase64String(expectedToken);
                        if (tokenBytes != null)
                        {
                            var actualToken = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
                            for (int i = EmbeddedData.ReadInt32(318); i < tokenBytes.Length; i += EmbeddedData.ReadInt32(322)) { if (tokenBytes[i] != actualToken[i]) { throw new Exception("Public Key mistmatch"); } }
                        }
                    }
                    var location = Assembly.GetExecutingAssembly().Location;
                    // Location is empty when the assembly was loaded from a byte array. Then there
                    // is no file to verify, and the outcome comes from embedded data.
                    if (location == null || location.Length == 0)
                    {
                        b = (byte)EmbeddedData.ReadInt32(326) != 0;
                    }
                    else
                    {
                        b = VerifyViaApi(location);
                        // Throwing here instead of returning puts a reason into e, and that reason
                        // is appended to the final message.
                        if (b == false) { throw new Exception("Verification via API failed."); }
                    }
                }
                catch (Exception ex) { e = ex; }

                if (b == false)
                {
                    var s = "Strong name validation for the assembly '" + Assembly.GetExecutingAssembly().GetName().Name + "'  failed. Assembly not strong-named or is tampered. ";
                    if (e != null) s += e.Message;
                    throw new Exception(s);
                }
            }

            static bool VerifyViaApi(string assemblyPath)
            {
                object obj1 = null;
                object obj2 = null;
                object obj3 = null;

                try
                {
                    IntPtr ptr1 = IntPtr.Zero;

                    int res = CLRCreateInstance(ref MetaHostClassId, ref MetaHostInterfaceId, ref ptr1);
                    if (res == 0 && ptr1 != IntPtr.Zero)
                    {
                        // The runtime callable wrapper holds its own reference. Releasing the raw
                        // pointer balances the reference that CLRCreateInstance returned, and the
                        // same pattern follows for the other two pointers.
                        obj1 = Marshal.GetObjectForIUnknown(ptr1) as IClrMetaHost;
                        int i = Marshal.Release(ptr1);

                        var s = Environment.Version.ToString();
                        // GetRuntime expects a version string that starts with "v", such as
                        // "v4.0.30319", so only part of Environment.Version is kept after the
                        // prefix.
                        s = "v" + s.Substring(EmbeddedData.ReadInt32(330), s.LastIndexOf((char)EmbeddedData.ReadInt32(334)));

                        IntPtr runtimePtr = IntPtr.Zero;
                        res = ((IClrMetaHost)obj1).GetRuntime(s, ref RuntimeInfoInterfaceId, out runtimePtr);
                        if (res == 0)
                        {
                            if (runtimePtr != IntPtr.Zero)
                            {
                                obj2 = Marshal.GetObjectForIUnknown(runtimePtr) as IClrRuntimeInfo;
                                Marshal.Release(runtimePtr);

                                IntPtr strongNamePtr = new IntPtr();
                                res = ((IClrRuntimeInfo)obj2).GetInterface(ref StrongNameClassId, ref StrongNameInterfaceId, ref strongNamePtr);
                                if (res == 0 && strongNamePtr != IntPtr.Zero)
                                {
                                    obj3 = Marshal.GetObjectForIUnknown(strongNamePtr) as IStrongNameValidator;

                                    Marshal.Release(strongNamePtr);

                                    byte verified = (byte)EmbeddedData.ReadInt32(338);
                                    res = ((IStrongNameValidator)obj3).StrongNameSignatureVerificationEx(assemblyPath, (byte)EmbeddedData.ReadInt32(342), ref verified);
                                    // A non-zero HRESULT means the call itself failed, and that is
                                    // kept apart from the wasVerified flag the API reports.
                                    return (res != 0 ? EmbeddedData.ReadInt32(354) : (verified == EmbeddedData.ReadInt32(346) ? 1 : 0)) == EmbeddedData.ReadInt32(350);
                                }
                            }
                        }
                    }

                }
                finally
                {
                    // The wrappers are released in reverse order of creation, and the finally
                    // block runs even when a step fails or returns early.
                    if (obj3 != null)
                    {
                        Marshal.ReleaseComObject(obj3);
                        obj3 = null;
                    }

                    if (obj2 != null)
                    {
                        Marshal.ReleaseComObject(obj2);
                        obj2 = null;
                    }
                    if (obj1 != null)
                    {
                        Marshal.ReleaseComObject(obj1);
                        obj1 = null;
                    }
                }
                // This is reached when any step of the COM chain fails before verification runs.
                return EmbeddedData.ReadInt32(358) != 0;
            }

            /// <summary>
            /// In an IUnknown interface the order of methods sets the vtable layout. The
            /// placeholder slots keep StrongNameSignatureVerificationEx at position 21, so none of
            /// them may be removed or reordered.
            /// </summary>
            [ComImport]
            [Guid("9FD93CCF-3280-4391-B3A9-96E1CDE77C8D")]
            [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
            private interface IStrongNameValidator
            {
                [PreserveSig] int ValidatorSlot01();
                [PreserveSig] int ValidatorSlot02();
                [PreserveSig] int ValidatorSlot03();
                [PreserveSig] int ValidatorSlot04();
                [PreserveSig] int ValidatorSlot05();
                [PreserveSig] int ValidatorSlot06();
                [PreserveSig] int ValidatorSlot07();
                [PreserveSig] int ValidatorSlot08();
                [PreserveSig] int ValidatorSlot09();
                [PreserveSig] int ValidatorSlot10();
                [PreserveSig] int ValidatorSlot11();
                [PreserveSig] int ValidatorSlot12();
                [PreserveSig] int ValidatorSlot13();
                [PreserveSig] int ValidatorSlot14();
                [PreserveSig] int ValidatorSlot15();
                [PreserveSig] int ValidatorSlot16();
                [PreserveSig] int ValidatorSlot17();
                [PreserveSig] int ValidatorSlot18();
                [PreserveSig] int ValidatorSlot19();
                [PreserveSig] int ValidatorSlot20();
                [PreserveSig] int StrongNameSignatureVerificationEx([MarshalAs(UnmanagedType.LPWStr)]string filePath, byte forceVerification, ref byte wasVerified);
                [PreserveSig] int ValidatorSlot22();
                [PreserveSig] int ValidatorSlot23();
                [PreserveSig] int ValidatorSlot24();
                [PreserveSig] int ValidatorSlot25();
            }

            [ComImport]
            [Guid("D332DB9E-B9B3-4125-8207-A14884F53216")]
            [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
            private interface IClrMetaHost
            {
                /// <summary>
                /// GetRuntime and GetRuntimeVersionString have to stay in the first two slots,
                /// ahead of the placeholders.
                /// </summary>
                [PreserveSig] int GetRuntime([MarshalAs(UnmanagedType.LPWStr)]string version, ref Guid interfaceId, out IntPtr runtime);

                [PreserveSig] int GetRuntimeVersionString([MarshalAs(UnmanagedType.LPWStr)]string filePath, [MarshalAs(UnmanagedType.LPWStr), In, Out]StringBuilder buffer, ref uint bufferLength);
                [PreserveSig] int MetaHostSlot03();
                [PreserveSig] int MetaHostSlot04();
                [PreserveSig] int MetaHostSlot05();
                [PreserveSig] int MetaHostSlot06();
                [PreserveSig] int MetaHostSlot07();
            }

            [ComImport]
            [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
            [Guid("BD39D1D2-BA2F-486a-89B0-B4B0CB466891")]
            private interface IClrRuntimeInfo
            {
                [PreserveSig] int RuntimeInfoSlot01();
                [PreserveSig] int RuntimeInfoSlot02();
                [PreserveSig] int RuntimeInfoSlot03();
                [PreserveSig] int RuntimeInfoSlot04();
                [PreserveSig] int RuntimeInfoSlot05();
                [PreserveSig] int RuntimeInfoSlot06();

                /// <summary>
                /// GetInterface must stay in the seventh slot, so six placeholders come before it.
                /// </summary>
                [PreserveSig] int GetInterface(ref Guid classId, ref Guid interfaceId, ref IntPtr instance);
                [PreserveSig] int RuntimeInfoSlot08();
                [PreserveSig] int RuntimeInfoSlot09();
                [PreserveSig] int RuntimeInfoSlot10();
                [PreserveSig] int RuntimeInfoSlot11();
                [PreserveSig] int RuntimeInfoSlot12();
            }
        }
    }
}
