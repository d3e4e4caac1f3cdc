/*
 * Gathers guard helpers that throw standard argument and operation exceptions. The plain Throw
 * methods always throw; the ThrowIf methods throw only when their check fails and otherwise return
 * without effect. The array range checks use the private ArraysExists extension, which guards its
 * own inputs with ThrowIfNull.
 */
using System;
using System.Collections.Generic;

namespace ralsavo.woa.winrt.utils
{
    internal static class ThrowHelper
    {
        /// <summary>
        /// These void wrappers always throw, but the compiler still treats the code after a call as
        /// reachable. Callers may need a return or throw after them to satisfy the
        /// definite-assignment and return rules.
        /// </summary>
        public static void ThrowNotSupportedException(string notSupportedSortedListNestedWrite)
        {
            throw new NotSupportedException(notSupportedSortedListNestedWrite);
        }

        public static void ThrowInvalidOperationException(string invalidOperationEnumFailedVersion)
        {
            throw new InvalidOperationException(invalidOperationEnumFailedVersion);
        }

        public static void ThrowArgumentException(string argumentInvalidArrayType)
        {
            throw new ArgumentException(argumentInvalidArrayType);
        }

        public static void ThrowArgumentOutOfRangeException(string argumentName, string error)
        {
            throw new ArgumentOutOfRangeException(argumentName, error);
        }
        public static void ThrowArgumentNullException(string argumentName)
        {
            throw new ArgumentNullException(argumentName);
        }
        public static void ThrowWrongKeyTypeArgumentException(object key, Type targetType)
        {
            throw new ArgumentException(string.Format("Arg_WrongType (key: {0}, Type: {1})", key, targetType), "key");
        }

        public static void ThrowWrongValueTypeArgumentException(object value, Type targetType)
        {
            throw new ArgumentException(string.Format("Arg_WrongType (value: {0}, Type: {1})", value, targetType), "value");
        }

        public static void ThrowKeyNotFoundException()
        {
            throw new System.Collections.Generic.KeyNotFoundException();
        }

        public static void ThrowIfNull<T>(T argument, string name) where T : class
        {
            if (argument == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void ThrowIfNull<T>(T? argument, string name) where T : struct
        {
            if (!argument.HasValue)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// A string argument binds to this overload rather than the generic class one, so an empty
        /// string fails as well as null.
        /// </summary>
        public static void ThrowIfNull(string argument, string name)
        {
            if (string.IsNullOrEmpty(argument))
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// A false argument throws ArgumentNullException that carries the given name.
        /// </summary>
        public static void ThrowIfFalse(bool argument, string name)
        {
            if (!argument)
            {
                throw new ArgumentNullException(name);
            }
        }
        /// <summary>
        /// DateTime.MinValue, the default DateTime, counts as unset.
        /// </summary>
        public static void ThrowIfNull(DateTime argument, string name)
        {
            if (argument == DateTime.MinValue)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// Zero passes here, while the ThrowIfNonPositive overloads below reject zero as well.
        /// </summary>
        public static void ThrowIfNegative(int argument, string name)
        {
            if (argument < 0)
            {
                throw new ArgumentOutOfRangeException(name);
            }
        }

        public static void ThrowIfNonPositive(int argument, string name)
        {
            if (argument <= 0)
            {
                throw new ArgumentOutOfRangeException(name);
            }
        }
        public static void ThrowIfNonPositive(long argument, string name)
        {
            if (argument <= 0)
            {
                throw new ArgumentOutOfRangeException(name);
            }
        }
        public static void ThrowIfOutOfRange(int argument, int lowerBound, int upperBound, string name)
        {
            // Both bounds are inclusive. With bounds 1 and 5, the values 1 and 5 pass, while 0 and
            // 6 throw with the message "x<1 or x>5".
            if (argument < lowerBound || argument > upperBound)
            {
                throw new ArgumentOutOfRangeException(name, string.Format("x<{0} or x>{1}", lowerBound, upperBound));
            }
        }
        public static void ThrowIfOutOfRange(int argument, int[] boundArray, string name)
        {
            bool isExist = boundArray.ArraysExists(x => x == argument);
            if (!isExist)
            {
                // Example: 7 checked against {1, 2, 3} throws with the message "[1],[2],[3]". An
                // empty array rejects every value and gives "[]".
                throw new ArgumentOutOfRangeException(name, string.Format("[{0}]", string.Join("],[", boundArray)));
            }
        }
        public static void ThrowIfOutOfRange(string argument, string[] boundArray, string name)
        {
            // String == compares ordinally and is case-sensitive, so "a" does not match "A"; a
            // null argument matches only a null element.
            bool isExist = boundArray.ArraysExists(x => x == argument);
            if (!isExist)
            {
                throw new ArgumentOutOfRangeException(name, string.Format("[{0}]", string.Join("],[", boundArray)));
            }
        }
        static bool ArraysExists<TInput>(this TInput[] collection, Predicate<TInput> match)
        {
            // A null array throws ArgumentNullException through the generic class overload. The
            // scan stops at the first match.
            ThrowIfNull(collection, "collection");
            ThrowIfNull(match, "match");
            foreach (TInput val in collection)
            {
                if (match(val)) return true;
            }
            return false;
        }
    }
}
