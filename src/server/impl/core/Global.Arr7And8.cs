/*
 * Builds fixed-length object arrays of seven or eight slots from positional arguments, with each
 * position typed as either int or object. When an int argument binds to an int parameter, it is
 * boxed inside the method when it is stored. Every overload allocates a new array whose length
 * equals its parameter count and writes parameter k into index k, so order in equals order out and
 * no state is shared between calls. Overload resolution prefers an int parameter to an object one,
 * so a byte, short or char at an int position is widened and stored as a boxed Int32. A long,
 * double, enum or int? argument has no implicit conversion to int, so it binds only where that
 * position is typed object. Null arguments are stored as null, and an array argument occupies a
 * single slot instead of being spread.
 */
namespace com.dalrilia.server.impl.core
{
	public partial class Global
	{
		/// <summary>
		/// Chosen when slots 0, 3 and 4 receive ints and the rest receive any object or null. For
		/// example, Arr(1, "a", null, 2, 3, x, y) yields {1, "a", null, 2, 3, x, y} with three
		/// boxed ints.
		/// </summary>
		public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4, object obj5, object obj6)
		{
			// The length of 7 matches the seven parameters, so indices 0 through 6 are each
			// written once and none stays at its default null unless null was passed.
			var arr = new object[7];
			// Storing an int in an object element boxes it. Read it back with (int)arr[0], because
			// unboxing directly to long or short throws InvalidCastException.
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = obj6;
			// Each call returns its own new array, so a caller may overwrite elements without
			// affecting any other call's result.
			return arr;
		}
		/// <summary>
		/// Differs from the previous overload only at slot 6, which is an int. Arr(1, o, o, 2, 3,
		/// o, 4) binds here, because an identity conversion to int beats boxing to object.
		/// </summary>
		public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4, object obj5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Slot 5 is an int and slot 6 an object. A char passed at slot 5 widens to int, so the
		/// stored element is an Int32, not a Char.
		/// </summary>
		public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4, int i5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Positions 3 to 6 are all ints and only slots 1 and 2 take arbitrary objects, so Arr(0,
		/// a, b, 1, 2, 3, 4) boxes five ints.
		/// </summary>
		public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4, int i5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Slot 2 becomes an int while slots 3 to 6 stay object. A long at slot 2 has no implicit
		/// conversion to int, so it cannot select this overload.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4, object obj5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 2 and 6. A null literal at slot 6 cannot bind here, since null has
		/// no conversion to int.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4, object obj5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 2 and 5. An enum value passed at slot 5 does not convert implicitly
		/// to int, so it never lands in this overload.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4, int i5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Arr(7, s, 8, t, u, 9, 10) stores 7, 8, 9 and 10 as boxed ints at indices 0, 2, 5 and 6,
		/// with s, t and u unchanged at 1, 3 and 4.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4, int i5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 2 and 4. Two separate boxes holding the same int compare equal with
		/// Equals but not with ReferenceEquals.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4, object obj5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 2, 4 and 6, so the object positions are exactly the odd indices 1, 3
		/// and 5.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4, object obj5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 2, 4 and 5. A short at slot 4 is widened first, so the element reads
		/// back as an Int32.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4, int i5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Only slots 1 and 3 accept objects; the five int positions 0, 2, 4, 5 and 6 are each
		/// boxed when stored.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4, int i5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 2 and 3, and slots 4 to 6 take objects, which are stored by
		/// reference, not copied.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4, object obj5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 2, 3 and 6. An int? at slot 6 has no implicit conversion to int, so
		/// it cannot select this overload.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4, object obj5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 2, 3 and 5, and slots 1, 4 and 6 accept objects, including null.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4, int i5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 2, 3, 5 and 6. Arr(1, a, 2, 3, b, 4, 5) gives {1, a, 2, 3, b, 4, 5}.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4, int i5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 and 2 through 4, and the trailing pair 5 and 6 take objects.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, int i3, int i4, object obj5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 2, 3, 4 and 6, and slots 1 and 5 are the object positions.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, int i3, int i4, object obj5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 and 2 through 5, and slots 1 and 6 hold objects.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, int i3, int i4, int i5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Slot 1 is the only object position; all six other arguments are ints and are boxed into
		/// their matching indices.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, int i3, int i4, int i5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 and 1, and the remaining five positions take objects. A string there
		/// is stored as the same reference.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4, object obj5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 1 and 6. A byte at slot 6 widens to int, so reading it back needs
		/// (int), not (byte).
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4, object obj5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 1 and 5, and slots 2, 3, 4 and 6 are objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4, int i5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 1, 5 and 6. Arr(1, 2, a, b, c, 3, 4) yields {1, 2, a, b, c, 3, 4}.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4, int i5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 1 and 4, with objects on both sides of slot 4.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4, object obj5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 1, 4 and 6, and slots 2, 3 and 5 are the object positions.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4, object obj5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 1, 4 and 5. Passing an object[] at slot 2 stores that array as one
		/// element, not its contents.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4, int i5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 1 and 4 through 6, and only slots 2 and 3 take objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4, int i5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 1 and 3, and the last three positions take objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, int i3, object obj4, object obj5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 1, 3 and 6, and slots 2, 4 and 5 are objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, int i3, object obj4, object obj5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 1, 3 and 5, giving an alternating tail of object, int and object at
		/// indices 4 to 6.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, int i3, object obj4, int i5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 1, 3, 5 and 6, and slots 2 and 4 take objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, int i3, object obj4, int i5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 1, 3 and 4. A double at slot 3 cannot convert to int, so this
		/// overload is not a candidate for it.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, int i3, int i4, object obj5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 1, 3, 4 and 6, and slots 2 and 5 are objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, int i3, int i4, object obj5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0, 1 and 3 through 5, and slots 2 and 6 are objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, int i3, int i4, int i5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Slot 2 is the only object position; Arr(1, 2, a, 3, 4, 5, 6) boxes the six ints around
		/// a.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, int i3, int i4, int i5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 to 2, and the last four positions take objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, object obj3, object obj4, object obj5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 to 2 and slot 6, and slots 3 to 5 are objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, object obj3, object obj4, object obj5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 to 2 and slot 5, and slots 3, 4 and 6 are objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, object obj3, object obj4, int i5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 to 2, 5 and 6, and slots 3 and 4 take objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, object obj3, object obj4, int i5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 to 2 and slot 4, and slots 3, 5 and 6 are objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, object obj3, int i4, object obj5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 to 2, 4 and 6, and slots 3 and 5 are objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, object obj3, int i4, object obj5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 to 2, 4 and 5, and slots 3 and 6 are objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, object obj3, int i4, int i5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Slot 3 is the only object position, and the other six ints are boxed at their own
		/// indices.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, object obj3, int i4, int i5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 to 3, and slots 4 to 6 take objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, int i3, object obj4, object obj5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 to 3 and slot 6, and slots 4 and 5 are objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, int i3, object obj4, object obj5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 to 3 and slot 5, and slots 4 and 6 are objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, int i3, object obj4, int i5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Slot 4 is the only object position; Arr(0, 1, 2, 3, o, 5, 6) yields {0, 1, 2, 3, o, 5,
		/// 6}.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, int i3, object obj4, int i5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = i5;

			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 to 4, and the final two slots take objects.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, int i3, int i4, object obj5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 0 to 4 and slot 6, and slot 5 alone is an object.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, int i3, int i4, object obj5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Slot 6 is the only object position; the first six arguments are ints.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, int i3, int i4, int i5, object obj6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = obj6;
			return arr;
		}
		/// <summary>
		/// All seven parameters are ints, so an all-int call binds here in preference to any mixed
		/// overload, and every element is a boxed Int32.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, int i3, int i4, int i5, int i6)
		{
			var arr = new object[7];
			arr[0] = i0;
			arr[1] = i1;
			arr[2] = i2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = i6;
			return arr;
		}
		/// <summary>
		/// Every position is object, so any int reaching this overload was boxed by the compiler at
		/// the call site rather than in here.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4, object obj5, object obj6, object obj7)
		{
			// Eight slots, indices 0 through 7, each written once from the parameter at the same
			// position.
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = obj6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Slot 7 is an int and slots 0 to 6 are objects. A null literal at slot 7 rules this
		/// overload out.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4, object obj5, object obj6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = obj6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Slot 6 is an int, with objects at slot 7 and at slots 0 to 5.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4, object obj5, int i6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = i6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Slots 6 and 7 are ints. Arr(a, b, c, d, e, f, 1, 2) stores 1 and 2 boxed at the last two
		/// indices.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4, object obj5, int i6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = i6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Slot 5 is an int; the seven other positions take objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4, int i5, object obj6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = obj6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 5 and 7, and slot 6 between them is an object.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4, int i5, object obj6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = obj6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 5 and 6, and slot 7 is an object.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4, int i5, int i6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = i6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 5 to 7, and slots 0 to 4 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4, int i5, int i6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = i6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Slot 4 is the only int, so a char there is stored as a boxed Int32.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4, object obj5, object obj6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = obj6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 4 and 7, and slots 5 and 6 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4, object obj5, object obj6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = obj6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 4 and 6, and slots 5 and 7 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4, object obj5, int i6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = i6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 4, 6 and 7, and slot 5 is an object.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4, object obj5, int i6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = i6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 4 and 5, and slots 6 and 7 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4, int i5, object obj6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = obj6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 4, 5 and 7, and slot 6 is an object.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4, int i5, object obj6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = obj6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 4 to 6, and slot 7 is an object.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4, int i5, int i6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = i6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// The first four slots are objects and the last four are ints, so Arr(a, b, c, d, 1, 2, 3,
		/// 4) boxes 1 through 4.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4, int i5, int i6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = obj3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = i6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Slot 3 is the only int among eight. An enum at slot 3 cannot bind here and is stored as
		/// a boxed enum elsewhere.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, object obj4, object obj5, object obj6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = obj6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 3 and 7, and slots 4 to 6 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, object obj4, object obj5, object obj6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = obj6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 3 and 6, and slots 4, 5 and 7 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, object obj4, object obj5, int i6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = i6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 3, 6 and 7, and slots 4 and 5 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, object obj4, object obj5, int i6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = i6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 3 and 5, and slots 4, 6 and 7 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, object obj4, int i5, object obj6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = obj6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 3, 5 and 7, so from slot 3 onward the types alternate int and object.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, object obj4, int i5, object obj6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = obj6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 3, 5 and 6, and slots 4 and 7 are objects.
		/// </summary>
		public static object[] 	Arr(object obj0, object obj1, object obj2, int i3, object obj4, int i5, int i6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = i6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 3 and 5 to 7, and slot 4 alone in that range is an object.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, object obj4, int i5, int i6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = i6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 3 and 4, and slots 5 to 7 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4, object obj5, object obj6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = obj6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 3, 4 and 7, and slots 5 and 6 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4, object obj5, object obj6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = obj6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 3, 4 and 6, and slots 5 and 7 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4, object obj5, int i6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = i6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 3, 4, 6 and 7, and slot 5 is an object.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4, object obj5, int i6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = obj5;
			arr[6] = i6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 3 to 5, and slots 6 and 7 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4, int i5, object obj6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = obj6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 3 to 5 and slot 7, and slot 6 is an object.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4, int i5, object obj6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = obj6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 3 to 6, and slot 7 is an object.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4, int i5, int i6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = i6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// The first three slots are objects and slots 3 to 7 are ints; Arr(a, b, c, 1, 2, 3, 4, 5)
		/// boxes five values.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4, int i5, int i6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = obj2;
			arr[3] = i3;
			arr[4] = i4;
			arr[5] = i5;
			arr[6] = i6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Slot 2 is the only int. A short passed there widens, so (short)arr[2] on the result
		/// would throw InvalidCastException.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4, object obj5, object obj6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = obj6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 2 and 7, and slots 3 to 6 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4, object obj5, object obj6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = obj6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 2 and 6, and slots 3, 4, 5 and 7 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4, object obj5, int i6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = i6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 2, 6 and 7, and slots 3 to 5 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4, object obj5, int i6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = obj5;
			arr[6] = i6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 2 and 5, and slots 3, 4, 6 and 7 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4, int i5, object obj6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = obj6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 2, 5 and 7, and slots 3, 4 and 6 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4, int i5, object obj6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = obj6;
			arr[7] = i7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 2, 5 and 6, and slots 3, 4 and 7 are objects.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4, int i5, int i6, object obj7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = i6;
			arr[7] = obj7;
			return arr;
		}
		/// <summary>
		/// Ints go to slots 2 and 5 to 7. Arr(a, b, 1, c, d, 2, 3, 4) yields {a, b, 1, c, d, 2, 3,
		/// 4}.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4, int i5, int i6, int i7)
		{
			var arr = new object[8];
			arr[0] = obj0;
			arr[1] = obj1;
			arr[2] = i2;
			arr[3] = obj3;
			arr[4] = obj4;
			arr[5] = i5;
			arr[6] = i6;
			arr[7] = i7;
			return arr;
		}
	}
}
