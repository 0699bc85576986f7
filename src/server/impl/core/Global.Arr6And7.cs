/*
 * Builds fixed-length object arrays of six or seven elements from separate arguments, with the
 * k-th argument stored at index k. Every method is a static overload named Arr. The overloads
 * differ only in which positions are typed int and which are typed object, and the compiler's
 * overload resolution picks one at each call site. Int arguments are boxed as they are stored, so
 * every element of the result is a reference or null. Each call allocates a new array and keeps no
 * state between calls.
 */
namespace com.dalrilia.server.impl.core {
	//essentially a C# variadic number of arguments shim
	public partial class Global {
		/// <summary>
		/// Six-element form with ints at indices 0, 2 and 4 and objects at 1, 3 and 5. Arr(1, "a",
		/// 2, "b", 3, "c") resolves here because an int argument converts better to an int
		/// parameter than to object. The result is {1, "a", 2, "b", 3, "c"}, with each int boxed as
		/// System.Int32.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4, object obj5) {
			// The length is fixed at six whatever values arrive. A null passed for an object
			// parameter is stored as a null element rather than skipped, so positions stay aligned
			// for the code that indexes the result.
			object[] a = new object[6];
			// Boxing happens at this assignment, so changing the caller's int variable after the
			// call does not change the stored element.
			a[0] = i0;
			// Only the reference is stored, not a copy of the object. Later changes made through
			// the caller's reference to a mutable object are therefore visible through the array.
			a[1] = obj1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = obj5;
			return a;
		}

		/// <summary>
		/// Same layout as the overload above except that index 5 is int. Arr(1, x, 2, y, 3, 4)
		/// selects this form. A short, byte or char passed where this form has an int is converted
		/// to int first, so it is stored as a boxed Int32 rather than as its own type.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4, int i5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = i5;
			return a;
		}

		/// <summary>
		/// Ints at indices 0, 2 and 3 and objects at 1, 4 and 5. Arr(0, o, 5, 6, p, q) stores boxed
		/// 0, 5 and 6 at those slots, with o, p and q stored as the references passed.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4, object obj5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = obj5;
			return a;
		}

		/// <summary>
		/// An int? argument does not convert implicitly to int, so it fills an object slot instead.
		/// In Arr(1, n, 2, 3, o, 4) with int? n = 7, index 1 holds a boxed Int32 7. If n is null,
		/// index 1 holds null.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4, int i5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = i5;
			return a;
		}

		/// <summary>
		/// Ints everywhere except indices 1 and 5. A call that supplies an object at index 4 cannot
		/// use this form and falls to one that has an object parameter there.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, int i3, int i4, object obj5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = i3;
			a[4] = i4;
			a[5] = obj5;
			return a;
		}

		/// <summary>
		/// Only index 1 takes an object. Arr(1, "x", 2, 3, 4, 5) yields one string reference
		/// followed by four boxed ints.
		/// </summary>
		public static object[] Arr(int i0, object obj1, int i2, int i3, int i4, int i5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = i3;
			a[4] = i4;
			a[5] = i5;
			return a;
		}

		/// <summary>
		/// Forms from here on have ints at indices 0 and 1 before the first object slot. Arr(1, 2,
		/// "a", "b", "c", "d") resolves here, giving two boxed ints followed by four references.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4, object obj5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = obj5;
			return a;
		}

		/// <summary>
		/// Index 5 is int here. A char argument there, such as 'A', is converted and stored as
		/// boxed Int32 65, not as a Char. A caller that later checks the element's type sees Int32.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4, int i5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = i5;
			return a;
		}

		public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4, object obj5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = obj5;
			return a;
		}

		/// <summary>
		/// Both trailing positions are int. Arr(1, 2, o, p, 3, 4) puts boxed ints at indices 0, 1,
		/// 4 and 5.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4, int i5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = i5;
			return a;
		}

		public static object[] Arr(int i0, int i1, object obj2, int i3, object obj4, object obj5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = obj5;
			return a;
		}

		/// <summary>
		/// Index 2 is the only leading object slot, and indices 1, 3 and 5 are int. A long argument
		/// never converts implicitly to int, so 5L cannot go in any int slot. That call must match
		/// a form with object at that index, and the value stays a boxed Int64.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, int i3, object obj4, int i5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = i5;
			return a;
		}

		public static object[] Arr(int i0, int i1, object obj2, int i3, int i4, object obj5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = i4;
			a[5] = obj5;
			return a;
		}

		/// <summary>
		/// Only index 2 takes an object. Arr(1, 2, null, 3, 4, 5) stores null at index 2 and boxed
		/// ints elsewhere.
		/// </summary>
		public static object[] Arr(int i0, int i1, object obj2, int i3, int i4, int i5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = i4;
			a[5] = i5;
			return a;
		}

		/// <summary>
		/// Forms from here on begin with three int slots. Arr(1, 2, 3, "a", "b", "c") lands here.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, object obj3, object obj4, object obj5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = obj5;
			return a;
		}

		public static object[] Arr(int i0, int i1, int i2, object obj3, object obj4, int i5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = i5;
			return a;
		}

		public static object[] Arr(int i0, int i1, int i2, object obj3, int i4, object obj5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = obj5;
			return a;
		}

		/// <summary>
		/// Index 3 is the only object slot. An enum value there is stored as a boxed enum of its
		/// own type. An enum argument cannot fill an int slot, because only the constant 0 converts
		/// implicitly between int and enum, and that conversion goes from int to enum.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, object obj3, int i4, int i5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = i5;
			return a;
		}

		/// <summary>
		/// Four int slots, then two objects. Arr(1, 2, 3, 4, o, p) yields four boxed Int32s
		/// followed by the references o and p.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, int i3, object obj4, object obj5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = i2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = obj5;
			return a;
		}

		public static object[] Arr(int i0, int i1, int i2, int i3, object obj4, int i5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = i2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = i5;
			return a;
		}

		public static object[] Arr(int i0, int i1, int i2, int i3, int i4, object obj5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = i2;
			a[3] = i3;
			a[4] = i4;
			a[5] = obj5;
			return a;
		}

		/// <summary>
		/// All six positions are int. Arr(1, 2, 3, 4, 5, 6) returns {1, 2, 3, 4, 5, 6}, with each
		/// element a separately boxed Int32. The elements can be unboxed with (int) casts.
		/// </summary>
		public static object[] Arr(int i0, int i1, int i2, int i3, int i4, int i5) {
			object[] a = new object[6];
			a[0] = i0;
			a[1] = i1;
			a[2] = i2;
			a[3] = i3;
			a[4] = i4;
			a[5] = i5;
			return a;
		}

		/// <summary>
		/// Seven-element form with every position typed object. It applies to any seven arguments
		/// but is the least preferred wherever another form has an int parameter that an argument
		/// fits. Arr(1L, 2.5, "a", "b", "c", "d", "e") resolves here and stores a boxed Int64 and a
		/// boxed Double.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4, object obj5, object obj6) {
			// The result always has length seven, so valid indices run from 0 to 6 and index 6
			// holds the last argument.
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		/// <summary>
		/// Index 6 is int here. Arr(a, b, c, d, e, f, 'x') therefore picks this form over the
		/// all-object one, because char converts implicitly to int and int is a better target than
		/// object. Index 6 then holds boxed Int32 120.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		/// <summary>
		/// Indices 5 and 6 are int. A uint argument has no implicit conversion to int, so Arr(a, b,
		/// c, d, e, 5u, 6) cannot use this form. It resolves to the form with object at index 5,
		/// and 5u stays a boxed UInt32.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		/// <summary>
		/// The last three positions are int. Arr(o0, o1, o2, o3, 4, 5, 6) stores four references
		/// followed by three boxed ints.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, object obj2, int i3, object obj4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, object obj2, int i3, object obj4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, object obj2, int i3, object obj4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, object obj2, int i3, object obj4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = i4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		/// <summary>
		/// Objects fill indices 0 to 2 and ints fill 3 to 6. If an argument's static type is
		/// object, it can only fill an object slot, even when its runtime value is a boxed int.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = i4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		/// <summary>
		/// Forms from here on have an int at index 2 and objects at indices 0 and 1. Arr(x, y, 9,
		/// a, b, c, d) stores boxed 9 at index 2.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, int i2, object obj3, int i4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, int i2, object obj3, int i4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, int i2, object obj3, int i4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, int i2, object obj3, int i4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, int i2, int i3, object obj4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, int i2, int i3, object obj4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, int i2, int i3, object obj4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, int i2, int i3, object obj4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, int i2, int i3, int i4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = i3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, int i2, int i3, int i4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = i3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, object obj1, int i2, int i3, int i4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = i3;
			a[4] = i4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		/// <summary>
		/// Indices 2 to 6 are all int. Arr(p, q, 1, 2, 3, 4, 5) returns p, q and then five boxed
		/// ints.
		/// </summary>
		public static object[] Arr(object obj0, object obj1, int i2, int i3, int i4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = obj1;
			a[2] = i2;
			a[3] = i3;
			a[4] = i4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		/// <summary>
		/// Forms from here on have an int at index 1 after a leading object. Arr(o, 1, a, b, c, d,
		/// e) resolves here, giving one boxed int at index 1 and references elsewhere.
		/// </summary>
		public static object[] Arr(object obj0, int i1, object obj2, object obj3, object obj4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, object obj2, object obj3, object obj4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, object obj2, object obj3, object obj4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, object obj2, object obj3, object obj4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, object obj2, object obj3, int i4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, object obj2, object obj3, int i4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, object obj2, object obj3, int i4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, object obj2, object obj3, int i4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, object obj2, int i3, object obj4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, object obj2, int i3, object obj4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, object obj2, int i3, object obj4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, object obj2, int i3, object obj4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, object obj2, int i3, int i4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, object obj2, int i3, int i4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, object obj2, int i3, int i4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = i4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		/// <summary>
		/// Only index 0 and index 2 take objects. Arr(o, 1, p, 2, 3, 4, 5) yields references at 0
		/// and 2 and boxed ints at the other five positions.
		/// </summary>
		public static object[] Arr(object obj0, int i1, object obj2, int i3, int i4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = i4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		/// <summary>
		/// Forms from here on take ints at indices 1 and 2 after a leading object. Arr(o, 1, 2, a,
		/// b, c, d) lands here.
		/// </summary>
		public static object[] Arr(object obj0, int i1, int i2, object obj3, object obj4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, int i2, object obj3, object obj4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, int i2, object obj3, object obj4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, int i2, object obj3, object obj4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, int i2, object obj3, int i4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, int i2, object obj3, int i4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, int i2, object obj3, int i4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, int i2, object obj3, int i4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, int i2, int i3, object obj4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, int i2, int i3, object obj4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, int i2, int i3, object obj4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, int i2, int i3, object obj4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, int i2, int i3, int i4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = i3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, int i2, int i3, int i4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = i3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(object obj0, int i1, int i2, int i3, int i4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = i3;
			a[4] = i4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		/// <summary>
		/// Only index 0 takes an object. Arr(null, 1, 2, 3, 4, 5, 6) is accepted, because a null
		/// literal converts to the object parameter, and the result begins with a null element.
		/// </summary>
		public static object[] Arr(object obj0, int i1, int i2, int i3, int i4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = obj0;
			a[1] = i1;
			a[2] = i2;
			a[3] = i3;
			a[4] = i4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		/// <summary>
		/// Forms from here on have an int at index 0 and objects at indices 1 and 2. Arr(3, "a",
		/// "b", "c", "d", "e", "f") resolves here rather than to the all-object form, and index 0
		/// holds boxed Int32 3.
		/// </summary>
		public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = i0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = i0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = i0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = i0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = i0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = i0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = i0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		/// <summary>
		/// The last three positions are int. Arr(1, a, b, c, 2, 3, 4) stores boxed ints at indices
		/// 0, 4, 5 and 6.
		/// </summary>
		public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = i0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = obj3;
			a[4] = i4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4, object obj5, object obj6) {
			object[] a = new object[7];
			a[0] = i0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = obj6;
			return a;
		}

		public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4, object obj5, int i6) {
			object[] a = new object[7];
			a[0] = i0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = obj5;
			a[6] = i6;
			return a;
		}

		public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4, int i5, object obj6) {
			object[] a = new object[7];
			a[0] = i0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = obj6;
			return a;
		}

		/// <summary>
		/// Ints at indices 0, 3, 5 and 6. Arr(0, a, b, 7, c, 8, 9) stores boxed 0, 7, 8 and 9 at
		/// those positions, with a, b and c stored as the references passed.
		/// </summary>
		public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4, int i5, int i6) {
			object[] a = new object[7];
			a[0] = i0;
			a[1] = obj1;
			a[2] = obj2;
			a[3] = i3;
			a[4] = obj4;
			a[5] = i5;
			a[6] = i6;
			return a;
		}

	}
}
