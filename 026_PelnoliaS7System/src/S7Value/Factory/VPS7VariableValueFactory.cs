/*
 * Builds the value object that holds the data of an S7 variable, picking the concrete class from
 * the requested S7 data type. CreateS7Value first replaces the type with POINTER when the owner's
 * data type is marked HandleAsPointer. It then asks the nested creator for an instance: the
 * overload taking isOnline settles online counters itself and passes every other case to the type
 * switch. The chosen type and any initial value are applied with the SuspendChangedNotification
 * flag set. If the creator yields null, the error is logged and a generic object value is returned
 * instead.
 */
using System;
using System.IO;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Value;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.S7System.S7Value.Factory
{
    /// <summary>
    /// Die Fabrikklasse für Datentyp VPS7Datatypes
    /// </summary>
    public class VPS7VariableValueFactory
    {
        /// <summary>
        /// Der Identifiersgenerator für VPS7-Datentypklassen.
        /// </summary>
        private readonly VPS7VariableValueFactoryCreator _creator;

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7VariableValueFactory"/> class.
        /// </summary>
        public VPS7VariableValueFactory()
        {
            // Each factory owns its own creator; the static Instance below builds one factory, and
            // so one creator, when the class is first used.
            _creator = new VPS7VariableValueFactoryCreator();
        }

        /// <summary>
        /// Die statische Referenz der Fabrikklasse.
        /// </summary>
        public static VPS7VariableValueFactory Instance = new VPS7VariableValueFactory();

        /// <summary>
        /// Erzeugt den Datentyp des angegebenen Typs.
        /// </summary>
        /// <param name="owner"> Die Variable des SPS-Systems (VPS7Variable) </param>
        /// <param name="type">  Der Typ des angeforderten Datentyps </param>
        /// <param name="initialValue"> Der initiale Wert. </param>
        /// <param name="notification"> Die Notification Action. </param>
        /// <param name="isOnline">  Bestimmt, ob die Variable online betrieben wird. </param>
        /// <returns> Die gelieferten Datentypklasse </returns>
        public IVPS7VariableValue CreateS7Value(IVPS7Variable owner, S7DataTypeBaseDefinition.EVPS7DataTypes type, object initialValue = null, Action notification = null, bool isOnline = false)
        {
            // A null owner skips this check, so the requested type is used unchanged; with an
            // owner, its DataType is read without a null check.
            if (owner != null && owner.DataType.HandleAsPointer)
                type = S7DataTypeBaseDefinition.EVPS7DataTypes.POINTER;
            // The overload with isOnline is called so that online counters are settled before the
            // type switch is reached.
            var value = _creator.Create(owner, type, isOnline);
            if (value != null)
            {
                try
                {
                    // The flag is set before the two assignments and cleared in the finally block,
                    // so it is reset even when assigning Value throws; the exception still reaches
                    // the caller.
                    value.SuspendChangedNotification = true;
                    // This stores the type after the pointer override above, so a variable handled
                    // as a pointer records POINTER here, not the type the caller passed.
                    value.S7DataTypeSubstituation = type;
                    // With no initial value, the object keeps the default its constructor set, for
                    // example 0 for INT or an empty string for STRING.
                    if (initialValue != null)
                        value.Value = initialValue;
                }
                finally
                {
                    value.SuspendChangedNotification = false;
                }

                return value;
            } // if

            // The error is logged against the shared Instance, not against the factory that was
            // actually called.
            VPLoggingFunctions.Error(Instance, "Factory Error --> return null.");
            // This fallback is returned without a substitution type or initial value being
            // applied, unlike the normal path above.
            return new VPS7VariableValueObject(owner);
        }


        /// <summary>
        /// Dies ist die Fabrikerstellerklasse.
        /// </summary>
        internal class VPS7VariableValueFactoryCreator
        {
            /// <summary>
            /// Erzeugt den Datentyp des angegebenen Typs.
            /// </summary>
            /// <param name="owner"> Die Variable des SPS-Systems (VPS7Variable) </param>
            /// <param name="type">  Der Typ des angeforderten Datentyps </param>
            /// <returns> Die gelieferten Datentypklasse </returns>
            public virtual IVPS7VariableValue Create(IVPS7Variable owner, S7DataTypeBaseDefinition.EVPS7DataTypes type)
            {
                // Each S7 type maps to one value class; any type without its own case ends in the
                // default branch and gets the generic object value.
                switch (type)
                {
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.BOOL:
                        return new VPS7VariableValueBool(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.BYTE:
                        return new VPS7VariableValueByte(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.WORD:
                        return new VPS7VariableValueUInt16(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.DWORD:
                        return new VPS7VariableValueUInt32(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.CHAR:
                        // For CHAR, an owner that is a status variable and uses the
                        // status-variable interface gets a value sized to its address type: a WORD
                        // address holds two characters, a DWORD address four, and any other
                        // address one.
                        if (owner is IVPS7StatusVariable statusVar &&
                            owner.InterfaceType == EVDViewModelInterfaceType.StatusVariableInterface)
                            switch (statusVar.AddressDataTypeSpec.Type)
                            {
                                case S7DataTypeBaseDefinition.EVPS7DataTypes.WORD:
                                    return new VPS7VariableValueTwoChar(owner);

                                case S7DataTypeBaseDefinition.EVPS7DataTypes.DWORD:
                                    return new VPS7VariableValueFourChar(owner);

                                default:
                                    return new VPS7VariableValueChar(owner);
                            }

                        // Reached when the owner is not a status variable, when its interface type
                        // differs, or when the owner is null, since the pattern test fails on
                        // null.
                        return new VPS7VariableValueChar(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.INT:
                        return new VPS7VariableValueInt16(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME_OF_DAY:
                        return new VPS7VariableValueTimeOfDay(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.S5TIME:
                        return new VPS7VariableValueS5Time(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME:
                        return new VPS7VariableValueIecTime(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.DINT:
                        // DINT has a separate value class for owners inside an SCL block; all
                        // other owners get the plain 32-bit integer value.
                        if (owner.IsInSclBlock())
                            return new VPS7VariableValueInt32Scl(owner);
                        else
                            return new VPS7VariableValueInt32(owner);
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.REAL:
                        return new VPS7VariableValueReal(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE:
                        return new VPS7VariableValueDate(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME:
                        return new VPS7VariableValueDateTime(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.STRING:
                        return new VPS7VariableValueString(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.COUNTER:
                        // This is reached only for offline counters or direct calls to this
                        // overload. An owner with the status-variable interface gets the counter
                        // value, and any other owner, including null, gets the counter-instance
                        // value.
                        if (owner != null && owner.InterfaceType == EVDViewModelInterfaceType.StatusVariableInterface)
                        {
                            return new VPS7VariableValueCounter(owner);
                        }
                        return new VPS7VariableValueCounterInstance(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.TIMER:
                        return new VPS7VariableValueTimer(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE:
                        return new VPS7VariableValueAoT(owner);

                    #region Block Datatypes

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_OB:
                        return new VPS7VariableValueBlockOB(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_FB:
                        return new VPS7VariableValueBlockFB(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_FC:
                        return new VPS7VariableValueBlockFC(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_DB:
                        return new VPS7VariableValueBlockDB(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_SDB:
                        return new VPS7VariableValueBlockSDB(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_SFB:
                        return new VPS7VariableValueBlockSFB(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_SFC:
                        return new VPS7VariableValueBlockSFC(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_UDT:
                        return new VPS7VariableValueBlockUDT(owner);

                    #endregion

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.ANY:
                        return new VPS7VariableValueAny(owner);

                    // POINTER is reached either when it is requested directly or through the
                    // HandleAsPointer override in CreateS7Value.
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.POINTER:
                        return new VPS7VariableValuePointer(owner);

                    // STRUCTURE, UDT, FB and SFB get the same generic object value as the default
                    // branch; their contents are not built here.
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE:
                        return new VPS7VariableValueObject(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.UDT:
                        return new VPS7VariableValueObject(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.FB:
                        return new VPS7VariableValueObject(owner);

                    case S7DataTypeBaseDefinition.EVPS7DataTypes.SFB:
                        return new VPS7VariableValueObject(owner);

                    default:
                        return new VPS7VariableValueObject(owner);
                } // switch
            } // Create

            /// <summary>
            /// Erzeugt den Datentyp des angegebenen Typs und mit angeforderten Datenspezifikation
            /// </summary>
            /// <param name="owner"> Die Variable des SPS-Systems (VPS7Variable) </param>
            /// <param name="type">  Der Typ des angeforderten Datentyps </param>
            /// <param name="isOnline">  Bestimmt, ob die Variable online betrieben wird. </param>
            /// <returns> Die gelieferten Datentypklasse </returns>
            public IVPS7VariableValue Create(IVPS7Variable owner, S7DataTypeBaseDefinition.EVPS7DataTypes type, bool isOnline)
            {
                // Online, a COUNTER always gets the counter value, whatever the owner's interface
                // type; offline, the switch decides by interface type.
                if (type == S7DataTypeBaseDefinition.EVPS7DataTypes.COUNTER && isOnline)
                {
                    return new VPS7VariableValueCounter(owner);
                }

                // For every other type, or for an offline counter, isOnline has no further effect
                // and the type switch decides.
                return Create(owner, type);
            } // Create
        } // VPS7VariableValueFactoryCreator
    } // VPS7VariableValueFactory
}
