/*
 * Picks the offset-calculation strategy for an S7 data type and forwards address-offset requests
 * to it. One shared instance holds an ordered list seeded with the bool and one-byte strategies.
 * Each caller-based indexer maps the caller's data type to a strategy through the type indexer,
 * then calls the matching GetOffset overload. When no listed strategy claims the type, the default
 * strategy is used.
 */
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.AddressManagement.Strategy;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.AddressManagement.Provider
{
    public class VPAddressOffsetCalculatorStrategyProvider
    {
        private readonly List<IVPCalculatorAddressOffsetStrategy> _offsetStrategies;
        private readonly IVPCalculatorAddressOffsetStrategy _defaultOffsetStrategy = new VPCalculatorAddressOffsetStrategyDefault();

        private VPAddressOffsetCalculatorStrategyProvider()
        {
            this._offsetStrategies = new List<IVPCalculatorAddressOffsetStrategy>()
            {
                new VPCalculatorAddressOffsetStrategyBool(),
                new VPCalculatorAddressOffsetStrategyOneByte()
            };
        }

        /// <summary>
        /// A process-wide instance reached only through this field, since the constructor is
        /// private; strategies added through it affect every later lookup.
        /// </summary>
        public static VPAddressOffsetCalculatorStrategyProvider Instance = new VPAddressOffsetCalculatorStrategyProvider();

        /// <summary>
        /// Appends behind the built-in strategies, so for a type both claim, the built-in one is
        /// still found first; returns false and leaves the list unchanged when the check fails.
        /// </summary>
        public bool AddCustomStrategy(IVPCalculatorAddressOffsetStrategy strategy)
        {
            if (!this._offsetStrategies.Any(s => s.SupportedTypes.Except(strategy.SupportedTypes).Any()))
            {
                this._offsetStrategies.Add(strategy);
                return true;
            }
            return false;
        }
        
        public double this[IVPAddressCalculatorItem caller, IVPS7VariableEnumeratorItem predeccessor]

        {
            // A null caller or data type maps to None, which finds no listed type and so uses the
            // default strategy.
            get => this[((IVPAddressOwner)caller)?.DataType?.Type ?? S7DataTypeBaseDefinition.EVPS7DataTypes.None].GetOffset(caller, predeccessor);
        }
        public double this[IVPAddressOwner caller]

        {
            get => this[caller?.DataType?.Type ?? S7DataTypeBaseDefinition.EVPS7DataTypes.None].GetOffset(caller);
        }
        public double this[IVPAddressOwner caller, IVPAddressOwner predeccessor]

        {
            get => this[caller?.DataType?.Type ?? S7DataTypeBaseDefinition.EVPS7DataTypes.None].GetOffset(caller, predeccessor);
        }

        public IVPCalculatorAddressOffsetStrategy this[S7DataTypeBaseDefinition.EVPS7DataTypes type]
        {
            get => this._offsetStrategies.FirstOrDefault(sg => sg.SupportedTypes.Any(t => t == (int)type)) ?? this._defaultOffsetStrategy;
        }
    }
}
