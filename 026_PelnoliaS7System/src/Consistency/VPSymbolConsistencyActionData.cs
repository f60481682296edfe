/*
 * Carries what a symbol consistency action needs: the project variable and the usage collector. It
 * also holds name and address error flags copied from the variable at construction, result texts,
 * and an initially empty list of blocks of usage.
 */
using System;
using System.Collections.Generic;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Consistency
{
	public class VPSymbolConsistencyActionData 
	{
		#region properties

        public IVPS7ProjectVariable Variable { get; }

        public IVPS7SymbolUsageCollector SymbolUsageCollector { get; }

        public Boolean IsNameError { get; set;}

        public Boolean IsAddressError { get; set;}

        public String ResultOfName { get; set; }

        public String ResultOfAddress { get; set; }

        public IList<IVPGlobalEventCacheOwner> BlocksOfUsage { get; }
		#endregion

		#region Construction

		public VPSymbolConsistencyActionData(IVPS7ProjectVariable source,IVPS7SymbolUsageCollector usageCollector)
		{
			// A null variable throws; a null usage collector is accepted and stored as it is.
			if (source == null)
			{
				throw new ArgumentNullException("The argument source is null.");
			}
			Variable = source;
            SymbolUsageCollector = usageCollector;
		    IsNameError = source.IsNameError;
		    IsAddressError = ((IVPVariable)source).IsAddressError;

            BlocksOfUsage = new List<IVPGlobalEventCacheOwner>();
		}


		#endregion
	}
}
