using System;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Factory für VPParam
    /// </summary>
    public class VPParamFactory
    {
        /// <summary>
        /// Die Singleton-Instanz
        /// </summary>
        public static VPParamFactory Instance = new VPParamFactory();

        //--------------------------------------
        // CONSTRUCTORS
        //--------------------------------------
        /// <summary>
        /// Innere Klasse zum Erstellen der Factory
        /// </summary>
        internal class VPParamFactoryCreator
        {
            /// <summary>
            /// Erstellt die Factory zur Ausführungszeit
            /// </summary>
            public virtual IVPParam Create(TypeCode type, EVPValueBaseSubTypes subType = EVPValueBaseSubTypes.SystemType)
            {
                // For TypeCode.Object the subType chooses the wrapper; for every other type the
                // subType is ignored.
                switch (type)
                {
                    case TypeCode.Object:
                        switch (subType)
                        {
                            // Each sub type maps to exactly one wrapper whose ValueSubTypeCode
                            // matches it; when adding a new one, both places must be kept in step.
                            case EVPValueBaseSubTypes.ValueArray:
                                return new VPValueList();
                            case EVPValueBaseSubTypes.ByteArray:
                                return new VPByteArray();
                            case EVPValueBaseSubTypes.UShortArray:
                                return new VPUshortArray();
                            case EVPValueBaseSubTypes.FileList:
                                return new VPFileList();
                            case EVPValueBaseSubTypes.DeviceInfoArray:
                                return new VPDeviceInfoArray();
                            case EVPValueBaseSubTypes.NetworkDeviceArray:
                                return new VPNetworkDeviceArray();
                            case EVPValueBaseSubTypes.RequestInfo:
                                return new VPRequestInfo();
                            case EVPValueBaseSubTypes.StatusCallingInfo:
                                return new VPStatusCallingInfo();
                            case EVPValueBaseSubTypes.MemoryData:
                                return new VPMemoryData();
                            case EVPValueBaseSubTypes.BStackArray:
                                return new VPBStackArray();
                            case EVPValueBaseSubTypes.DiagnosticBuffer:
                                return new VPDiagnosticBufferAnswer();
                            default:
                                // An unknown sub type gives null, and CreateParam then replaces it
                                // with a VPByte.
                                return null;
                        }
                    case TypeCode.Boolean:
                        return new VPBoolean();
                    case TypeCode.Byte:
                        return new VPByte();
                    case TypeCode.UInt16:
                        return new VPUInt16();
                    case TypeCode.UInt32:
                        return new VPUInt32();
                    case TypeCode.UInt64:
                        return new VPUInt64();
                    case TypeCode.String:
                        return new VPString();
                    case TypeCode.Int32:
                        return new VPInt32();
                    // Types without a wrapper, such as Int16, Int64, Double or DateTime, end here.
                    default:
                        return null;
                }
            }
        }

        //--------------------------------------
        // ATTRIBUTES
        //--------------------------------------
        // instance creator
        readonly VPParamFactoryCreator _creator;

        /// <summary>
        /// Erstellt die Factory
        /// </summary>
        public VPParamFactory()
        {
            _creator = new VPParamFactoryCreator();
        }

        //--------------------------------------
        // METHODS
        //--------------------------------------
        /// <summary>
        /// Erstellt ein Param, dass die <see cref="IVPParam"/>-Schnittstelle unterstützt.
        /// </summary>
        public IVPParam CreateParam(TypeCode type, object initialValue = null)
        {
            // Only the default sub type SystemType is passed, so TypeCode.Object always falls
            // through to the VPByte fallback in this overload.
            var instance = _creator.Create(type);
            if (instance != null)
            {
                if (initialValue != null)
                {
                    // The result of SetValue is ignored; a failed conversion leaves the wrapper in
                    // place with ErrorCode set and Value null.
                    instance.SetValue(initialValue);
                }
                return instance;
            }

            // Ersatz zur Vermeidung des Absturzes der Software

            // es sollte nie versucht werden über diesen Weg ein VPParam zu erstellen, da für die Datentypen die VPParam Instanz vorhanden sein sollten
            return new VPByte();
        }

        /// <summary>
        /// Erstellt ein Param, dass die <see cref="IVPParam"/>-Schnittstelle unterstützt.
        /// </summary>
        public IVPParam CreateParam(TypeCode type, EVPValueBaseSubTypes subType, object initialValue = null)
        {
            // This overload must be used for object-typed parameters, because only it passes the
            // sub type through.
            var instance = _creator.Create(type, subType);
            if (instance != null)
            {
                if (initialValue != null)
                {
                    // The caller has to check HasDataError, because the returned instance exists
                    // even when conversion failed.
                    instance.SetValue(initialValue);
                }
                return instance;
            }

            // Ersatz zur Vermeidung des Absturzes der Software

            // es sollte nie versucht werden über diesen Weg ein VPParam zu erstellen, da für die Datentypen die VPParam Instanz vorhanden sein sollten
            return new VPByte();

        }
    }
}
