/*
 * Picks the size-calculation strategy for an S7 data type and returns the size it computes for an
 * address owner. A shared instance keeps an ordered list of bool, string, array, date-and-time and
 * complex strategies. The caller indexer resolves the caller's data type through the type indexer
 * and calls GetSize, using the default strategy for any type no listed strategy claims.
 */
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.AddressManagement.Strategy;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.AddressManagement.Provider
{
    public class VPAddressSizeCalculatorStrategyProvider
    {
        private readonly List<IVPCalculatorAddressSizeStrategy> _sizeStrategies;
        private readonly IVPCalculatorAddressSizeStrategy _defaultSizeStrategy = new VPCalculatorAddressSizeStrategyDefault();

        private VPAddressSizeCalculatorStrategyProvider()
        {
            this._sizeStrategies = new List<IVPCalculatorAddressSizeStrategy>()
            {
                new VPCalculatorAddressSizeStrategyBool(),
                new VPCalculatorAddressSizeStrategyString(),
                new VPCalculatorAddressSizeStrategyArray(),
                new VPCalculatorAddressSizeStrategyDateAndTime(),
                new VPCalculatorAddressSizeStrategyComplex()
            };
        }

        public static VPAddressSizeCalculatorStrategyProvider Instance = new VPAddressSizeCalculatorStrategyProvider();

        public bool AddCustomStrategy(IVPCalculatorAddressSizeStrategy strategy)
        {
            if (!this._sizeStrategies.Any(s => s.SupportedTypes.Except(strategy.SupportedTypes).Any()))
            {
                this._sizeStrategies.Add(strategy);
                return true;
            }
            return false;
        }
        
        public double this[IVPAddressOwner caller]

        {
            // A null caller or data type maps to None and so uses the default size strategy.
            get => this[caller?.DataType?.Type ?? S7DataTypeBaseDefinition.EVPS7DataTypes.None].GetSize(caller);
        }

        /// <summary>
        /// Scans the list in order and returns the first strategy whose SupportedTypes contains the
        /// enum's int value, so list order decides between strategies sharing a type; with no match
        /// the default strategy is returned.
        /// </summary>
        public IVPCalculatorAddressSizeStrategy this[S7DataTypeBaseDefinition.EVPS7DataTypes type]
        {
            get => this._sizeStrategies.FirstOrDefault(sg => sg.SupportedTypes.Any(t => t == (int)type)) ?? this._defaultSizeStrategy;
        }
    }
}
