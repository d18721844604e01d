using System;

namespace Welririx.Core.Logging
{
	/// <summary>
	/// A class to set the different log levels
	/// </summary>
	[Serializable]
	public sealed class LogLevel : IComparable<LogLevel>
	{
		/// <summary>
		/// Turns off logging given no result will be dumped.
		/// </summary>
		public static readonly LogLevel None = new LogLevel(Int32.MaxValue, "None");

		/// <summary>
		/// Severity rises with the number. A logger passes events whose level is at or above its
		/// own, so Warn (80) passes an Error (90) event.
		/// </summary>
		public static readonly LogLevel Fatal = new LogLevel(100, "Fatal");
		public static readonly LogLevel Error = new LogLevel(90, "Error");
		public static readonly LogLevel Warn = new LogLevel(80, "Warn");
		public static readonly LogLevel Info = new LogLevel(70, "Info");
		public static readonly LogLevel Debug = new LogLevel(60, "Debug");

		/// <summary>
		/// Turns on all logging.
		/// </summary>
		public static readonly LogLevel All = new LogLevel(Int32.MinValue, "All");

		private readonly string _name;
		private readonly int _level = Int32.MaxValue;

		/// <summary>
		/// Create a new instance of <see cref="LogLevel"/> class.
		/// </summary>
		public LogLevel(int level, String name)
		{
            _level = level;
			_name = name;
		}

		/// <summary>
		/// The integer value of the level
		/// </summary>
		public int Level { get { return _level; } }

		/// <summary>
		/// Portable display name.
		/// </summary>
		public String Name { get { return _name; } }

		/// <summary>
		/// Override hash
		/// </summary>
		public override int GetHashCode()
		{
			// Hashes on the number alone to stay consistent with Equals. Two instances with the
			// same number but different names are equal.
			return _level;
		}

		/// <summary>
		/// Override default method
		/// </summary>
		public override string ToString()
		{
			return _name;
		}

		/// <summary>
		/// Test for equality
		/// </summary>
		public override bool Equals(object obj)
		{
            LogLevel level = obj as LogLevel;
			if (level != null)
				return this._level == level._level;

			// Anything that is not a LogLevel falls back to reference equality.
			return base.Equals(obj);
		}

		/// <summary>
		/// Compares this LogLevel instance to another one.
		/// </summary>
		/// <param name="other">The level to compare with this instance.</param>
		/// <returns>
		///		Zero if both levels have the same ordinal value, a negative value
		///		if this instance is lower than the specified one, otherwise a positive value.
		/// </returns>
		public int CompareTo(LogLevel other)
		{
			// A null argument throws here, although Compare itself orders null below every level.
			if (other != null)
				return Compare(this, other);
			else
				throw new ArgumentException("Compare operations must be performed with types of LogLevel", "other");
		}

		/// <summary>
		/// Compares the levels of the passed in <see cref="LogLevel"/> objects.
		/// </summary>
		/// <param name="level1">First level to compare.</param>
		/// <param name="level2">Second level to compare.</param>
		/// <returns>
		///		Zero if both levels have the same ordinal value, a negative value
		///		if level1 is lower than level2, otherwise a positive value.
		/// </returns>
		public static int Compare(LogLevel level1, LogLevel level2)
		{
			// Null sorts below any level, and two nulls compare equal.
			if (level1 == level2 || (level1 == null && level2 == null))
				return 0;
			else if(level1 == null)
				return -1;
            else if(level2 == null)
                return 1;

			return level1._level.CompareTo(level2._level);
		}

		/// <summary>
		/// Compares two levels and returns true if level1 is greater than level2.
		/// </summary>
		public static bool operator >(LogLevel level1, LogLevel level2)
		{
			// Both operands are dereferenced, so a null level throws NullReferenceException in all
			// four ordering operators.
			return (level1._level > level2._level);
		}

		/// <summary>
		/// Compares two levels and returns true if level1 is less than level2
		/// </summary>
		public static bool operator <(LogLevel level1, LogLevel level2)
		{
			return (level1._level < level2._level);
		}

		/// <summary>
		/// Compares two levels and returns true if level1 is greater than or equal to level2.
		/// </summary>
		public static bool operator >=(LogLevel level1, LogLevel level2)
		{
			return (level1._level >= level2._level);
		}

		/// <summary>
		/// Compares two levels and returns true if level1 is less than or equal to level2
		/// </summary>
		public static bool operator <=(LogLevel level1, LogLevel level2)
		{
			return (level1._level <= level2._level);
		}

		/// <summary>
		/// Compares two levels and returns true if they're equal
		/// </summary>
		public static bool operator ==(LogLevel level1, LogLevel level2)
		{
			// The reference check also makes null == null true. The object casts keep the null
			// checks from recursing into this operator.
			if (ReferenceEquals(level1, level2))
				return true;
			if ((object)level1 == null || (object)level2 == null)
				return false;
			return (level1._level == level2._level);
		}

		/// <summary>
		/// Compares two levels and returns true if they're different
		/// </summary>
		public static bool operator !=(LogLevel level1, LogLevel level2)
		{
			return !(level1 == level2);
		}
	}
}
