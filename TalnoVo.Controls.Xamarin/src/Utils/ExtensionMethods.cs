using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace TalnoVo.Controls.Utils
{
   /// <summary>
   /// Common extension methods for the .Net types
   /// </summary>
   public static class ExtensionMethods
   {
      #region Extension methods for working with strings and chars

      /// <summary>
      /// Join an enumerable collection of strings using the separator string as a separator.
      /// </summary>
      /// <param name="aStrings">Input string collection.</param>
      /// <param name="aSeparator">Separator string.</param>
      public static string JoinStr(this IEnumerable<string> aStrings, string aSeparator)
      {
         // A null collection yields an empty string rather than throwing; a null separator is
         // treated as empty by string.Join.
         return aStrings == null ? string.Empty : string.Join(aSeparator, aStrings.ToArray());
      }

      /// <summary>
      /// Adds the anIndentString to the beginning of all lines in the aString
      /// </summary>
      /// <param name="aString">Input string.</param>
      /// <param name="anIndentString">Indent string.</param>
      public static string Indent(this string aString, string anIndentString)
      {
         // Splitting on both the platform newline and a bare "\n" handles mixed line endings;
         // output always rejoins with the platform newline. An empty input still gives one
         // indented line.
         return aString.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None).Select(s => anIndentString + s).JoinStr(Environment.NewLine);
      }

      /// <summary>
      /// Join an enumerable collection of chars using the separator string as a separator.
      /// </summary>
      /// <param name="aStrings">Input char collection.</param>
      /// <param name="aSeparator">Separator string.</param>
      public static string JoinStr(this IEnumerable<char> aStrings, string aSeparator)
      {
         return string.Join(aSeparator, aStrings.ToArray());
      }

      /// <summary>
      /// Join an enumerable collection of ints using the separator string as a separator.
      /// </summary>
      /// <param name="anInts">Input int collection.</param>
      /// <param name="aSeparator">Separator string.</param>
      public static string JoinStr(this IEnumerable<int> anInts, string aSeparator)
      {
         return string.Join(aSeparator, anInts.ToArray());
      }

      #endregion //Extension methods for working with chars

      #region HashSet related extension methods

      /// <summary>
      /// Creates a new HashSet from items in the given IEnumerable
      /// </summary>
      public static HashSet<T> ToHashSet<T>(this IEnumerable<T> anInput)
      {
         // Duplicates in the input collapse silently; a null input throws from the HashSet
         // constructor.
         return new HashSet<T>(anInput);
      }

      ///<summary>
      /// Creates a new HashSet from items in the given IEnumerable using aProjector for the hashset item creation
      ///</summary>
      public static HashSet<TKey> ToHashSet<TSource, TKey>(this IEnumerable<TSource> anInput, Func<TSource, TKey> aKeySelector)
      {
         // Items whose keys collide keep only one key; the selector runs once per element,
         // immediately.
         return new HashSet<TKey>(anInput.Select(elem => aKeySelector(elem)));
      }

      #endregion

      /// <summary>
      /// Makes sequence of single element.
      /// </summary>
      /// <typeparam name="T">The type of the element.</typeparam>
      /// <param name="item">The element.</param>
      /// <returns>The sequence with single element equal to a given item.</returns>
      /// <remarks>If item is null, returns empty sequence.</remarks>
      public static IEnumerable<T> AsOneElementEnumerable<T>(this T item)
      {
         // Null yields an empty sequence rather than a sequence holding null. Because this is an
         // iterator, the check runs only when enumeration starts.
         if (item == null)
            yield break;

         yield return item;
      }

      /// <summary>
      /// Returns all items except specified one with check for nullables.
      /// </summary>
      /// <typeparam name="T">The type of the element.</typeparam>
      /// <param name="seq">The sequence.</param>
      /// <param name="exceptItem">The item.</param>
      /// <returns>Sequence with specified item excepted.</returns>
      public static IEnumerable<T> Except<T>(this IEnumerable<T> seq, T exceptItem)
      {
         if (seq == null)
            throw new ArgumentNullException("seq");

         // A null item is kept unless exceptItem is also null; a non-null item is compared with
         // its own Equals. Every matching item is removed, not just the first.
         return seq.Where(item => item == null ? exceptItem != null : !item.Equals(exceptItem));
      }

      /// <summary>
      /// Return the index of an object considering an optional comparer.
      /// </summary>
      /// <param name="obj">Enumerable.</param>
      /// <param name="value">Object that have to be found in this list.</param>
      /// <returns>the index of the object or -1 if the object is not found.</returns>
      public static int IndexOf<T>(this IEnumerable<T> obj, T value)
      {
         return obj.IndexOf(value, null);
      }

      /// <summary>
      /// Return the index of an object considering an optional comparer.
      /// </summary>
      /// <param name="obj">Enumerable.</param>
      /// <param name="value">Object that have to be found in this list.</param>
      /// <param name="comparer">Comparer that uses to search if is not null else use the default comparer.</param>
      /// <returns>the index of the object or -1 if the object is not found.</returns>
      public static int IndexOf<T>(this IEnumerable<T> obj, T value, IEqualityComparer<T> comparer)
      {
         // Without a comparer an IList uses its own IndexOf.
         if (comparer == null && obj is IList<T>)
            return ((IList<T>)obj).IndexOf(value);
         comparer = comparer ?? EqualityComparer<T>.Default;
         // Pairs each element with its position so the first match gives its index; the anonymous
         // object is null only when nothing matched.
         var found = obj.Select((a, i) => new { a, i }).FirstOrDefault(x => comparer.Equals(x.a, value));
         return found == null ? -1 : found.i;
      }

      /// <summary>
      /// Adds the item to the list if the item is not a part of the list yet
      /// </summary>
      /// <typeparam name="T">List items type</typeparam>
      /// <param name="aList">List to add the value to</param>
      /// <param name="anItem">Item to add to the list, if it is not part of the list.</param>
      /// <returns>True if the item was added</returns>
      public static bool AddIfNotExists<T>(this IList<T> aList, T anItem)
      {
         // Contains uses the list's own equality, so this makes a linear scan per call.
         var added = !aList.Contains(anItem);
         if (added)
            aList.Add(anItem);
         return added;
      }

      /// <summary>
      /// Swaps two items with each order in the list
      /// </summary>
      /// <typeparam name="T">List items type</typeparam>
      /// <param name="aList">List to swap the items in</param>
      /// <param name="anIndex1">Index of the first item which will be swapped</param>
      /// <param name="anIndex2">Index of the second item which will be swapped</param>
      public static void Swap<T>(this IList<T> aList, int anIndex1, int anIndex2)
      {
         // Both indices must be valid; no check is made here, so the list's indexer throws on an
         // out-of-range index.
         var itemFromFirst = aList[anIndex1];
         aList[anIndex1] = aList[anIndex2];
         aList[anIndex2] = itemFromFirst;
      }

      /// <summary>
      /// Adds the item to the list if the item is not a part of the list yet, where equality defined by the key selector
      /// </summary>
      /// <typeparam name="T">List type</typeparam>
      /// <typeparam name="K">The type of the sorting key</typeparam>
      /// <param name="aList">List to add an item to</param>
      /// <param name="anItem">Item to add to the list, if it is not part of the list.</param>
      /// <param name="aKeySelector">The sorting key selector</param>
      /// <returns>Returns true if the item was added, and false if there already was an element with the same sorting key in the list</returns>
      public static bool AddIfNotExists<T, K>(this IList<T> aList, T anItem, Func<T, K> aKeySelector)
      {
         var itemKey = aKeySelector(anItem);
         // Equals is called on each existing item's key, so a null key from an existing item
         // throws. An empty list always accepts the item.
         if (aList.All(i => !aKeySelector(i).Equals(itemKey)))
         {
            aList.Add(anItem);
            return true;
         }
         else
            return false;
      }

      ///<summary>
      /// Removes all null items from the given enumerable
      ///</summary>
      ///<typeparam name="T">Any reference type</typeparam>
      ///<param name="aSource">List of instances to remove nulls from</param>
      ///<returns>Enumerable with all nulls removed from it</returns>
      public static IEnumerable<T> ExceptNulls<T>(this IEnumerable<T> aSource) where T : class
      {
         return aSource.Where(i => i != null);
      }

      #region Primitive extension methods
      #region Sequence extensions
      /// <summary>
      /// Appends a specified value to the end of the current sequence. 
      /// </summary>
      /// <typeparam name="T">The type of the source sequence.</typeparam>
      /// <param name="aSequence">Source sequence</param>
      /// <param name="anAdditionalElement">A value to append to the current sequence.</param>
      /// <returns>Returns resulting sequence</returns>
      public static IEnumerable<T> Append<T>(this IEnumerable<T> aSequence, T anAdditionalElement)
      {
         // The null check sits outside the iterator so it throws at call time instead of on first
         // enumeration.
         if (aSequence == null)
            throw new ArgumentNullException("aSequence");

         return aSequence.AppendInternal(anAdditionalElement);
      }

      /// <summary>
      /// Lazy: the source is re-enumerated each time the result is enumerated.
      /// </summary>
      private static IEnumerable<T> AppendInternal<T>(this IEnumerable<T> aSequence, T anAdditionalElement)
      {
         foreach (var item in aSequence)
            yield return item;
         yield return anAdditionalElement;
      }

      /// <summary>
      /// Prepends a specified value to the beginning of the current sequence. 
      /// </summary>
      /// <typeparam name="T">The type of the source sequence.</typeparam>
      /// <param name="aSequence">Source sequence</param>
      /// <param name="anAdditionalElement">A value to prepend to the current sequence.</param>
      /// <returns>Returns resulting sequence.</returns>
      public static IEnumerable<T> Prepend<T>(this IEnumerable<T> aSequence, T anAdditionalElement)
      {
         // Checked eagerly for the same reason as Append.
         if (aSequence == null)
            throw new ArgumentNullException("aSequence");

         return aSequence.PrependInternal(anAdditionalElement);
      }

      private static IEnumerable<T> PrependInternal<T>(this IEnumerable<T> aSequence, T anAdditionalElement)
      {
         yield return anAdditionalElement;

         foreach (var item in aSequence)
            yield return item;
      }
      #endregion

      #region Double extensions
      /// <summary>
      /// Compares two doubles for equality with given epsilon precision.
      /// </summary>
      /// <param name="val1">Left argument</param>
      /// <param name="val2">Right argument</param>
      /// <param name="epsilon">Maximum allowed difference between values to consider them equal</param>
      /// <returns>True if doubles are considered equal</returns>
      public static bool EqualsWithEpsilonTo(this double val1, double val2, double epsilon = double.Epsilon)
      {
         // NaN is a special value in double, so it must be handled explicitly
         if (double.IsNaN(val1) && double.IsNaN(val2))
            return true;
         // Equal infinities must be caught here because their difference is NaN, and NaN < epsilon
         // is false.
         if (double.IsPositiveInfinity(val1) && double.IsPositiveInfinity(val2))
            return true;
         if (double.IsNegativeInfinity(val1) && double.IsNegativeInfinity(val2))
            return true;
         // NaN equals only NaN.
         if (double.IsNaN(val1))
            return false;
         if (double.IsNaN(val2))
            return false;

         // With the default double.Epsilon only an exact difference of zero counts, so the default
         // behaves like ==.
         return Math.Abs(val1 - val2) < epsilon;
      }

      /// <summary>
      /// Returns true if the value is not Not A Number
      /// </summary>
      /// <param name="value">The value to check the Notness</param>
      public static bool IsValid(this double value)
      {
         return !double.IsNaN(value);
      }

      /// <summary>
      /// Compares one double against enumeration of doubles for equality with given epsilon precision.
      /// </summary>
      /// <param name="val1">Left argument</param>
      /// <param name="val2">Right argument enumeration</param>
      /// <param name="epsilon">Maximum allowed difference between values to consider them equal</param>
      /// <returns>True if double belongs to enumeration with given epsilon precision.</returns>
      public static bool EqualsWithEpsilonToAny(this double val1, IEnumerable<double> val2, double epsilon = double.Epsilon)
      {
         return val2.Any(v2 => val1.EqualsWithEpsilonTo(v2, epsilon));
      }

      /// <summary>
      /// Compares two doubles for value with given epsilon precision.
      /// </summary>
      /// <param name="val1">Left argument</param>
      /// <param name="val2">Right argument</param>
      /// <param name="epsilon">Maximum allowed difference between values to consider them equal</param>
      /// <returns>-1 if val1 is less than val2, 0 - if values are equal, 1 if val1 is more than val2.</returns>
      public static int CompareWithEpsilonTo(this double val1, double val2, double epsilon = double.Epsilon)
      {
         // NaN is a special value in double, so it must be handled explicitly
         if (double.IsNaN(val1) && double.IsNaN(val2))
            return 0;
         if (double.IsPositiveInfinity(val1) && double.IsPositiveInfinity(val2))
            return 0;
         if (double.IsNegativeInfinity(val1) && double.IsNegativeInfinity(val2))
            return 0;
         // Orders NaN above every number, so a sort by this comparison puts NaNs last.
         if (double.IsNaN(val1))
            return 1;
         if (double.IsNaN(val2))
            return -1;

         // Values within epsilon compare as 0 even if ordered: 1.0 and 1.05 with epsilon 0.1 give
         // 0.
         if (Math.Abs(val1 - val2) < epsilon)
            return 0;
         if (val1 > val2)
            return 1;
         else
            return -1;
      }

      /// <summary>
      /// Checks whether double belongs to the specified range in given constraints.
      /// </summary>
      /// <param name="val">Double to check</param>
      /// <param name="min">Lower limit for double</param>
      /// <param name="max">Higher limit for double</param>
      /// <param name="closure">Indeces that closure is electable. If false then the method checks whether double is strictly inside range (excluding edge values).</param>
      /// <param name="epsilon">Minimum allowed difference between values to consider them not equal</param>
      /// <returns>True if double fits constraints, false otherwise.</returns>
      public static bool InRangeWithEpsilon(this double val, double min, double max, bool closure, double epsilon = double.Epsilon)
      {
         // The open range ignores the epsilon argument and always uses double.Epsilon, so its
         // edges are exact.
         if (closure == false)
            return val.CompareWithEpsilonTo(min, double.Epsilon) > 0 && val.CompareWithEpsilonTo(max, double.Epsilon) < 0;

         // Closed range: values within epsilon outside the limits still count as inside.
         return val.CompareWithEpsilonTo(min, epsilon) >= 0 && val.CompareWithEpsilonTo(max, epsilon) <= 0;
      }

      /// <summary>
      /// Checks whether double belongs to the specified range in given constraints.
      /// </summary>
      /// <param name="val">Double to check</param>
      /// <param name="min">Lower limit for double</param>
      /// <param name="max">Higher limit for double</param>
      /// <param name="closureMin">If true then the left limit is inclusive.</param>
      /// <param name="closureMax">If true then the right limit is inclusive.</param>
      /// <param name="epsilon">Minimum allowed difference between values to consider them not equal</param>
      /// <returns>True if double fits constraints, false otherwise.</returns>
      public static bool InRangeWithEpsilon(this double val, double min, double max, bool closureMin, bool closureMax, double epsilon = double.Epsilon)
      {
         bool isGreater;

         // Only an inclusive limit uses epsilon; an exclusive limit compares exactly.
         if (closureMin == true)
            isGreater = val.CompareWithEpsilonTo(min, epsilon) >= 0;
         else
            isGreater = val.CompareWithEpsilonTo(min, double.Epsilon) > 0;

         if (isGreater == false)
            return false;

         if (closureMax == true)
            return val.CompareWithEpsilonTo(max, epsilon) <= 0;
         else
            return val.CompareWithEpsilonTo(max, double.Epsilon) < 0;
      }

      /// <summary>
      /// Rounds a number to a certain number of fractional digits.
      /// </summary>
      /// <param name="value">Double to round.</param>
      /// <param name="digits">Maximal number of fractional digits to round</param>
      /// <returns>Rounded value.</returns>
      public static double RoundTo(this double value, int digits)
      {
         // The factor is truncated to int, so digits above 9 overflow and negative digits give a
         // factor of 0 (division by zero). Example: 2.345 with 2 digits gives 234.5, then 234 with
         // the default banker's rounding, then 2.34.
         var roundCoeff = (int)Math.Round(Math.Pow(10, digits));
         return Math.Round(value * roundCoeff) / roundCoeff;
      }

      /// <summary>
      /// Returns a value rounded to the nearest integer multiple of aQuantum.
      /// </summary>
      public static double RoundToQuantum(this double aValue, double aQuantum)
      {
         // For example 7.3 with quantum 0.5 gives 14.6, then 15, then 7.5. A zero quantum yields
         // NaN.
         return Math.Round(aValue / aQuantum) * aQuantum;
      }
      #endregion

      #region HashSet related extension methods

      /// <summary>
      /// Adds a range of items to the HashSet items.
      /// </summary>
      public static void AddRange<T>(this HashSet<T> aHashSet, IEnumerable<T> anItems)
      {
         // Items already present are skipped without error.
         foreach (var item in anItems)
            aHashSet.Add(item);
      }

      /// <summary>
      /// Removes a range of items from the HashSet
      /// </summary>
      public static void RemoveRange<T>(this HashSet<T> aHashSet, IEnumerable<T> anItems)
      {
         foreach (var item in anItems)
            aHashSet.Remove(item);
      }

      #endregion

      /// <summary>
      /// Moves an item in the list up one increment from its current position
      /// </summary>
      public static bool MoveUp<T>(this IList<T> aList, T anItem)
      {
         bool result = false;

         // Uses the list's own IndexOf, so with duplicates the first occurrence moves.
         var index = aList.IndexOf(anItem);
         // Returns false when the item is first or absent (index -1).
         if (index > 0) // We're not the first 
         {
            aList.RemoveAt(index);
            aList.Insert(index - 1, anItem);

            result = true;
         }

         return result;
      }

      /// <summary>
      /// Moves an item in the list down one increment from its current position
      /// </summary>
      public static bool MoveDown<T>(this IList<T> aList, T anItem)
      {
         bool result = false;

         var index = aList.IndexOf(anItem);
         if ((index >= 0) && (index < aList.Count - 1)) // We're not the last 
         {
            // Removing then inserting at index + 1 places the item after its former successor.
            aList.RemoveAt(index);
            aList.Insert(index + 1, anItem);

            result = true;
         }

         return result;
      }

      /// <summary>
      /// Check stop watch and restarts the measurement
      /// </summary>
      public static void EndMeasurement(this Stopwatch aSW, string aTitle)
      {
         // Restart already stops and resets, so the result is a freshly running stopwatch; aTitle
         // is not used.
         aSW.Stop();
         aSW.Restart();
      }

      /// <summary>
      /// Checks whether given key exists in dictionary, and if not, inserts it with a default value
      /// </summary>
      public static void EnsureKey<TK, TV>(this IDictionary<TK, TV> aDict, TK aKey, TV aDefaultValue)
      {
         // An existing value is never overwritten.
         if (!aDict.ContainsKey(aKey))
            aDict[aKey] = aDefaultValue;
      }

      /// <summary>
      /// Splits an input array into arrays of certain maximal size works like string.Split
      /// </summary>
      public static T[][] Split<T>(this T[] anArray, int aMaxChunkLength)
      {
         var inputLength = anArray.Length;
         // Ceiling division: 10 items with chunk size 4 give (9 / 4) + 1 = 3 chunks of 4, 4 and 2.
         // A chunk size of zero or less fails with a non-empty array.
         var resultLength = inputLength > 0 ? (inputLength - 1) / aMaxChunkLength + 1 : 0;
         var resultArray = new T[resultLength][];

         for (int i = 0; i < resultLength; i++)
         {
            // inputLength counts the items still to copy, so the last chunk takes only what
            // remains.
            resultArray[i] = new T[inputLength > aMaxChunkLength ? aMaxChunkLength : inputLength];
            Array.Copy(anArray, i * aMaxChunkLength, resultArray[i], 0, resultArray[i].Length);
            inputLength -= aMaxChunkLength;
         }

         return resultArray;
      }

      /// <summary>
      /// Returns true if the item is among the set of items denoted by aSet
      /// </summary>
      public static bool In<T>(this T anItem, params T[] aSet)
      {
         // A null aSet (an explicit null argument) throws.
         return aSet.Contains(anItem);
      }

      /// <summary>
      /// Adds a series of elements to a queue
      /// </summary>
      public static void Enqueue<T>(this Queue<T> aQueue, IEnumerable<T> anItems)
      {
         foreach (var cl in anItems)
         {
            aQueue.Enqueue(cl);
         }
      }

      /// <summary>
      /// Returns a format string with C# string format syntax based on an arbitrary string
      /// </summary>
      public static string ToCSharpDeclaration(this string aString)
      {
         var sb = new StringBuilder();
         // Empty lines are dropped, and only the platform newline splits lines.
         var lines = aString.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
         int i = 0;
         foreach (var line in lines)
         {
            // The first line gets three-space padding so it lines up with the " + " prefix of the
            // following lines. Quotes and backslashes inside a line are not escaped.
            sb.AppendLine((i > 0 ? " + " : "   ") + "\"" + line + "\\r\\n\"");
            i++;
         }

         return sb.ToString();
      }

      /// <summary>
      /// Coerces the value in a given range specified by min and max
      /// </summary>
      public static double Coerce(this double aValue, double aMin, double aMax)
      {
         // With aMin greater than aMax, values below aMin return aMin. NaN passes through
         // unchanged.
         if (aValue < aMin)
            return aMin;
         if (aValue > aMax)
            return aMax;
         return aValue;
      }

      /// <summary>
      /// Returns the given dictionary entry, or creates the entry
      /// </summary>
      public static TValue GetOrAdd<TKey, TValue>(this Dictionary<TKey, TValue> aDictionary, TKey aKey, Func<TValue> aGetValueFunc)
      {
         TValue result;
         if (!aDictionary.TryGetValue(aKey, out result))
         {
            // The factory runs only on a miss; if it throws, nothing is added.
            result = aGetValueFunc();
            aDictionary.Add(aKey, result);
         }

         return result;
      }

      /// <summary>
      /// Converts a Stream to a newly created byte array
      /// </summary>
      public static byte[] ToByteArray(this Stream aStream)
      {
         if (aStream == null)
            return null;

         // MemoryStream.ToArray copies the whole buffer regardless of Position; other streams are
         // read from their current position.
         if (aStream is MemoryStream)
            return ((MemoryStream)aStream).ToArray();

         using (var ms = new MemoryStream())
         {
            aStream.CopyTo(ms);
            return ms.ToArray();
         }
      }
      #endregion
   }
}
