using System;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Exception;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPTypes.Interfaces;


namespace Pelnolia.S7System.S7Value.Interface
{
    /// <summary>
    /// Interface for S7 value.
    /// </summary>
    public interface IVPS7VariableValue : IVPValueBase, IDisposable
    {
        #region Properties

        /// <summary>
        /// While true, value changes raise no change notice; reset it after bulk updates.
        /// </summary>
        bool SuspendChangedNotification { get; set; }

        /// <summary>
        ///     Property to describe value format as S7 string format.
        /// Example: 255, 16#11, 2#1111, S5T#2d_12h
        /// </summary>
        string ValueAsS7Format { get; }

        /// <summary>
        ///     Property to describe value format as text with default format call depending on the existing data type.
        /// Example: BYTE#16#01, S5TIME#2d_12h
        /// </summary>
        string ValueAsDefaultCall { get; }

        /// <summary>
        ///     Property to describe value format as text in given <see cref="ValueDisplayFormat"/>.
        /// </summary>
        string ValueAsDisplayFormat { get; }

        /// <summary>
        ///     Property to describe value display format.
        /// </summary>
        EVPS7VariableValueDisplayFormat ValueDisplayFormat { get; }

        /// <summary>
        /// Variable that holds this value.
        /// </summary>
        IVPS7Variable Owner { get; }

        /// <summary>
        ///     Property holds the before null or not supported datatype according to <see cref="IVPS7Variable.DataType"/>
        ///     due to data type change. You can inform the user that changes occured.
        /// </summary>
        S7DataTypeBaseDefinition.EVPS7DataTypes S7DataTypeSubstituation { get; set; }

        /// <summary>
        ///     Property holds the exception of variable value if invalid.
        ///     So you can present custom message about the error because the validation has failed.
        /// </summary>
        VPS7ValueException S7ValueException { get; set; }


        /// <summary>
        /// Shows if a value has its default content.
        /// </summary>
        bool HasValueDefaultContent { get; }

        /// <summary>
        /// Returns bits of value as a real format. 
        /// </summary>
        float ValueAsRealFormat { get; }

        #endregion
    }
}
