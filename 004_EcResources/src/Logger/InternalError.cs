/*
 * Holds the assertion helpers for argument and state checks. Each Assert-style method returns true
 * when the check fails, so callers write "if (Assert(...)) return;". A failed Assert raises an
 * InternalErrorException. With ThrowException set, the exception propagates to the caller;
 * otherwise it is logged through the global logger. DebugAssert only logs. ExceptionCount is
 * raised by LogManager.LogException.
 */
namespace EcResources.Logger
{
    using System;
    using System.Collections;

    /// <summary>
    /// Derives from ArgumentException, so handlers for argument errors also catch failed
    /// assertions.
    /// </summary>
    [Serializable]
    public class InternalErrorException : ArgumentException
    {
        #region Constructors and Destructors

        public InternalErrorException(string message)
            : base(message)
        {
        }

        #endregion
    }

    public class InternalError
    {
        #region Constructors and Destructors

        static InternalError()
        {
            ThrowException = true;
            SystemAssert = true;
            PexMode = false;
            if (PexMode)
            {
                ThrowException = false;
                SystemAssert = false;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Read by Assert: true rethrows failed assertions, false only logs them.
        /// </summary>
        public static bool ThrowException { get; set; }

        public static uint ExceptionCount { get; set; }

        /// <summary>
        /// Enables the debug logging in DebugAssert.
        /// </summary>
        public static bool SystemAssert { get; set; }

        public static bool PexMode { get; set; }

        #endregion

        #region Public Methods

        public static void ShowAssertion(string message = null)
        {
            DebugAssert(false, message);
        }

        [AssertionMethod]
        public static bool DebugAssert([AssertionCondition(AssertionConditionType.IS_TRUE)] bool condition, string message = null)
        {
            if (condition)
            {
                return false;
            }

            if (SystemAssert)
            {
                message = message ?? "Debug Error";

                LogManager.GlobalLogger.LogDebug(message);
            }

            return true;
        }

        public static void ShowError(string message = null)
        {
            if (SystemAssert)
            {
                message = message ?? "Error";
            }
        }

        #endregion

        #region Methods

        [AssertionMethod]
        public static bool AssertArgument([AssertionCondition(AssertionConditionType.IS_TRUE)] bool condition, string message = null)
        {
            return Assert(condition, message);
        }

        [AssertionMethod]
        public static bool AssertListArgument(IEnumerable data, string message = null)
        {
            if (AssertArgument(data != null, message))
            {
                return true;
            }
            if (data is IEnumerable)
            {
                foreach (object item in data)
                {
                    if (AssertArgument(item != null, message))
                    {
                        return true;
                    }
                }
            }
            var pairData = data as IDictionary;
            if (pairData == null)
            {
                return false;
            }
            foreach (object item in pairData.Keys)
            {
                if (AssertArgument(item != null, message))
                {
                    return true;
                }
            }
            foreach (object item in pairData.Values)
            {
                if (AssertArgument(item != null, message))
                {
                    return true;
                }
            }
            return false;
        }

        [AssertionMethod]
        public static bool Assert([AssertionCondition(AssertionConditionType.IS_TRUE)] bool condition, string message = null)
        {
            if (!condition)
            {
                message = message ?? "Internal Error";
                try
                {
                    throw new InternalErrorException(message);
                }
                catch (Exception exception)
                {
                    if (ThrowException)
                    {
                        throw;
                    }
                    LogManager.GlobalLogger.LogException("InternalError()", exception);
                }
            }
            return !condition;
        }

        #endregion

        #region AssertionMethodAttribute Class

        [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
        public sealed class AssertionMethodAttribute : Attribute
        {
            #region Constructors and Destructors

            public AssertionMethodAttribute()
            {
            }

            #endregion
        }

        #endregion

        #region AssertionConditionAttribute Class

        [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
        public sealed class AssertionConditionAttribute : Attribute
        {
            #region Constructors and Destructors

            public AssertionConditionAttribute(AssertionConditionType conditionType)
            {
                this.ConditionType = conditionType;
            }

            #endregion

            #region Public Properties

            public AssertionConditionType ConditionType { get; private set; }

            #endregion
        }

        #endregion

        #region AssertionConditionType enum

        public enum AssertionConditionType
        {
            IS_TRUE,

            IS_FALSE,

            IS_NULL,

            IS_NOT_NULL,
        }

        #endregion
    }
}
