/*
 * Describes one call from a caller unit to a called unit: where it sits (network, line, index
 * within the network), its parameters, code lines and last code change. The owning project is
 * fixed at construction and exposed read-only through OwningProject.
 */
using System;
using System.Collections.Generic;
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.Consistency
{
    public class VPBlockCall
    {
        readonly IVPS7Project _s7Project;
        public VPBlockCall(IVPS7Project s7Project)
        {
            // A null project throws here, so OwningProject never returns null.
            if(s7Project == null)
            {
                throw new ArgumentNullException(nameof(s7Project));
            }
            _s7Project = s7Project;
            // Parameters starts as an empty list, while CodeLines stays null until assigned.
            Parameters = new List<VPBlockCallParameter>();
        }

        public string CallerUnit { get; set; }

        public string CalledUnit { get; set; }

        public ushort? Network { get; set; }

        public int? Line { get; set; }

        public List<VPBlockCallParameter> Parameters { get; set; }

        public DateTime LastCodeChange { get; set; }

        public List<string> CodeLines { get; set; }

        public string CallerUnitSymbolic { get; set; }

        public string CalledUnitSymbolic { get; set; }
        public int NetworkMethodCallIndex { get; set; }
        /// <summary>
        /// Gets the owning project of this object instance.
        /// </summary>
        public IVPS7Project OwningProject
        {
            get
            {
                return _s7Project;
            }
        }
    }
}
