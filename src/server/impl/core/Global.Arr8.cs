/*
 * Packs eight arguments into a new eight-slot object array, with one static overload for each
 * fixed mix of int and object parameters. Each overload allocates its own array, stores argument k
 * in slot k and returns the array. There is no shared state and no required call order. Int
 * arguments are boxed as they are stored, so a reader must unbox those slots with an (int) cast.
 * Apart from the first overload, every signature takes an int in slot 0, and each one is labelled
 * below by a code that reads slots 1 to 7 as seven bits, int as 1 and object as 0; the codes count
 * upward from 0000000 to 1010101.
 */
namespace com.dalrilia.server.impl.core
{
    public partial class Global
    {
        /// <summary>
        /// The only overload here that takes an object first. Slot 0 keeps that reference, and a
        /// null stays null, while slots 1 to 7 each get a boxed int. For example, Arr(x, 1, 2, 3,
        /// 4, 5, 6, 7) gives {x, 1, 2, 3, 4, 5, 6, 7}.
        /// </summary>
        public static object[] Arr(object obj0, int i1, int i2, int i3, int i4, int i5, int i6, int i7)
        {
            // A new array is made on every call, so the caller owns it, and writing into it cannot
            // change an array returned by any other call.
            object[] a = new object[8];
            a[0] = obj0;
            // Boxing copies the value at this point, so a later change to the caller's int
            // variable does not show up in the array.
            a[1] = i1;
            a[2] = i2;
            a[3] = i3;
            a[4] = i4;
            a[5] = i5;
            a[6] = i6;
            a[7] = i7;
            // Nothing is cached, so two identical calls return two distinct arrays that are not
            // equal by reference.
            return a;
        }

        /// <summary>
        /// Code 0000000: only slot 0 is a boxed int, and slots 1 to 7 hold the seven object
        /// arguments as passed, nulls included.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4, object obj5, object obj6, object obj7)
        {
            object[] a = new object[8];
            // Reading this slot back needs an (int) unbox; casting the boxed value directly to
            // long or short throws InvalidCastException.
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0000001: slot 7 gets a boxed int as well as slot 0, and slots 1 to 6 stay object
        /// references.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4, object obj5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0000010: the ints go to slots 0 and 6, and slot 7 is back to an object reference.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4, object obj5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0000011: slots 0, 6 and 7 are boxed ints and slots 1 to 5 are objects.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4, object obj5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0000100: apart from slot 0, only slot 5 gets a boxed int; slots 1 to 4, 6 and 7
        /// keep the references passed.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4, int i5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0000101: boxed ints go to slots 0, 5 and 7. A short passed for i5 is widened to int
        /// first, so slot 5 holds a boxed int, not a boxed short.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4, int i5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0000110: ints go to slots 0, 5 and 6. Arr(9, a, b, c, d, 1, 2, e) gives {9, a, b,
        /// c, d, 1, 2, e}.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4, int i5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0000111: slot 0 and the last three slots are ints, which leaves objects in slots 1
        /// to 4.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4, int i5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0001000: slot 4 is the only int apart from slot 0, so the array holds exactly two
        /// boxed ints.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4, object obj5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0001001: boxed ints go to slots 0, 4 and 7, and objects to slots 1 to 3, 5 and 6.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4, object obj5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0001010: ints go to slots 0, 4 and 6. Because i4 and i6 are value parameters, those
        /// two slots can never hold null.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4, object obj5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0001011: ints go to slots 0, 4, 6 and 7, and objects to slots 1, 2, 3 and 5.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4, object obj5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0001100: slots 0, 4 and 5 are boxed ints. For example, Arr(1, a, b, c, 2, 3, d, e)
        /// gives {1, a, b, c, 2, 3, d, e}.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4, int i5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0001101: ints go to slots 0, 4, 5 and 7, with slot 6 the single object between
        /// them.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4, int i5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0001110: ints go to slot 0 and slots 4 to 6, and slot 7 takes an object again.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4, int i5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = i5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0001111: slot 0 and slots 4 to 7 are ints, so only slots 1 to 3 carry object
        /// references.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4, int i5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = i5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0010000: the count reaches slot 3, giving ints in slots 0 and 3 and objects in
        /// every other slot.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4, object obj5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0010001: ints go to slots 0, 3 and 7. An object argument that already holds a boxed
        /// value is stored as that same reference and is not boxed again.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4, object obj5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0010010: ints go to slots 0, 3 and 6, and objects to slots 1, 2, 4, 5 and 7.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4, object obj5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0010011: ints go to slots 0, 3, 6 and 7. Arr(4, a, b, 5, c, d, 6, 7) gives {4, a,
        /// b, 5, c, d, 6, 7}.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4, object obj5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0010100: ints go to slots 0, 3 and 5, and objects to slots 1, 2, 4, 6 and 7.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4, int i5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0010101: from slot 3 onward the kinds alternate, with ints in slots 0, 3, 5 and 7
        /// and objects in slots 1, 2, 4 and 6.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4, int i5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0010110: ints go to slots 0, 3, 5 and 6, and slot 7 alone at the end takes an
        /// object.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4, int i5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0010111: ints go to slot 0, slot 3 and slots 5 to 7, which leaves objects in slots
        /// 1, 2 and 4.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4, int i5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0011000: ints go to slots 0, 3 and 4, and the last three slots are all objects.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4, object obj5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0011001: ints go to slots 0, 3, 4 and 7. An int argument matches an int parameter
        /// by identity, which C# ranks above the boxing conversion an object parameter would need.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4, object obj5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0011010: ints go to slots 0, 3, 4 and 6, and objects to slots 1, 2, 5 and 7.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4, object obj5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0011011: ints go to slots 0, 3, 4, 6 and 7, and slot 5 is the only object after
        /// slot 2.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4, object obj5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0011100: ints go to slot 0 and slots 3 to 5, and objects to slots 1, 2, 6 and 7.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4, int i5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = i4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0011101: ints go to slot 0, slots 3 to 5 and slot 7. Arr(0, a, b, 1, 2, 3, c, 4)
        /// returns {0, a, b, 1, 2, 3, c, 4}.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4, int i5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = i4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0011110: ints go to slot 0 and slots 3 to 6, and slot 7 stays an object.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4, int i5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = i4;
            a[5] = i5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0011111: after the objects in slots 1 and 2, every slot is an int, so the array
        /// holds six boxed ints in all.
        /// </summary>
        public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4, int i5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = i4;
            a[5] = i5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0100000: the count reaches slot 2, so ints go to slots 0 and 2 and slots 3 to 7 are
        /// all objects.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4, object obj5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0100001: ints go to slots 0, 2 and 7, and objects to slots 1 and 3 to 6.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4, object obj5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0100010: ints go to slots 0, 2 and 6, and objects to slots 1, 3, 4, 5 and 7.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4, object obj5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0100011: ints go to slots 0, 2, 6 and 7, with the objects in slots 1 and 3 to 5.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4, object obj5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0100100: ints go to slots 0, 2 and 5. Arr(1, a, 2, b, c, 3, d, e) gives {1, a, 2,
        /// b, c, 3, d, e}.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4, int i5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0100101: ints go to slots 0, 2, 5 and 7, and objects to slots 1, 3, 4 and 6.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4, int i5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0100110: ints go to slots 0, 2, 5 and 6, and slot 7 takes an object.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4, int i5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0100111: ints go to slots 0, 2 and 5 to 7, and only slots 1, 3 and 4 take objects.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4, int i5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0101000: ints go to slots 0, 2 and 4, and objects to slots 1, 3 and 5 to 7.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4, object obj5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0101001: ints go to slots 0, 2, 4 and 7, and objects to slots 1, 3, 5 and 6.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4, object obj5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0101010: ints go to every even slot (0, 2, 4 and 6) and objects to every odd slot,
        /// for example {1, a, 2, b, 3, c, 4, d}.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4, object obj5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0101011: ints go to slots 0, 2, 4, 6 and 7, and slots 1, 3 and 5 are objects.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4, object obj5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0101100: ints go to slots 0, 2, 4 and 5, and objects to slots 1, 3, 6 and 7.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4, int i5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0101101: ints go to slots 0, 2, 4, 5 and 7, and objects to slots 1, 3 and 6.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4, int i5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0101110: ints go to slots 0, 2 and 4 to 6, and slot 7 takes an object.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4, int i5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = i5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0101111: ints go to slots 0, 2 and 4 to 7, so slots 1 and 3 are the only ones that
        /// can hold null.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4, int i5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = i5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0110000: ints go to slots 0, 2 and 3, and objects to slot 1 and slots 4 to 7.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4, object obj5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0110001: ints go to slots 0, 2, 3 and 7, and objects to slots 1 and 4 to 6.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4, object obj5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0110010: ints go to slots 0, 2, 3 and 6, and objects to slots 1, 4, 5 and 7.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4, object obj5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0110011: ints go to slots 0, 2, 3, 6 and 7, and objects to slots 1, 4 and 5.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4, object obj5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0110100: ints go to slots 0, 2, 3 and 5, and objects to slots 1, 4, 6 and 7.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4, int i5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0110101: ints go to slots 0, 2, 3, 5 and 7. Arr(1, a, 2, 3, b, 4, c, 5) returns {1,
        /// a, 2, 3, b, 4, c, 5}.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4, int i5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0110110: ints go to slots 0, 2, 3, 5 and 6, and objects to slots 1, 4 and 7.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4, int i5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0110111: ints go to slots 0, 2, 3 and 5 to 7, and slots 1 and 4 hold the only
        /// references.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4, int i5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0111000: ints go to slot 0 and slots 2 to 4, and objects to slot 1 and slots 5 to
        /// 7.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, int i4, object obj5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0111001: ints go to slot 0, slots 2 to 4 and slot 7, and objects to slots 1, 5 and
        /// 6.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, int i4, object obj5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0111010: ints go to slot 0, slots 2 to 4 and slot 6, and objects to slots 1, 5 and
        /// 7.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, int i4, object obj5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0111011: ints go to slot 0, slots 2 to 4, and slots 6 and 7, while slots 1 and 5
        /// are objects.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, int i4, object obj5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0111100: ints go to slot 0 and slots 2 to 5, and objects to slots 1, 6 and 7.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, int i4, int i5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = i4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0111101: ints go to slot 0, slots 2 to 5 and slot 7, and slot 6 is the last object.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, int i4, int i5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = i4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 0111110: every slot is an int except slots 1 and 7, which keep the references
        /// passed.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, int i4, int i5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = i4;
            a[5] = i5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 0111111: slot 1 is the only object and the other seven slots are boxed ints, for
        /// example {0, a, 1, 2, 3, 4, 5, 6}.
        /// </summary>
        public static object[] Arr(int i0, object obj1, int i2, int i3, int i4, int i5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = obj1;
            a[2] = i2;
            a[3] = i3;
            a[4] = i4;
            a[5] = i5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 1000000: from here on both slot 0 and slot 1 are ints, and here slots 2 to 7 are
        /// objects.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4, object obj5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 1000001: ints go to slots 0, 1 and 7, and objects to slots 2 to 6.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4, object obj5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 1000010: ints go to slots 0, 1 and 6, and objects to slots 2 to 5 and slot 7.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4, object obj5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 1000011: ints go to slots 0, 1, 6 and 7, with the four objects in slots 2 to 5.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4, object obj5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 1000100: ints go to slots 0, 1 and 5, and objects to slots 2 to 4, 6 and 7.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4, int i5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 1000101: ints go to slots 0, 1, 5 and 7. Arr(1, 2, a, b, c, 3, d, 4) gives {1, 2,
        /// a, b, c, 3, d, 4}.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4, int i5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 1000110: ints go to slots 0, 1, 5 and 6, and objects to slots 2 to 4 and slot 7.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4, int i5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 1000111: ints go to slots 0, 1 and 5 to 7, and objects to slots 2 to 4.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4, int i5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 1001000: ints go to slots 0, 1 and 4, and objects to slots 2, 3 and 5 to 7.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4, object obj5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 1001001: ints go to slots 0, 1, 4 and 7, and objects to slots 2, 3, 5 and 6.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4, object obj5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 1001010: ints go to slots 0, 1, 4 and 6, and objects to slots 2, 3, 5 and 7.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4, object obj5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 1001011: ints go to slots 0, 1, 4, 6 and 7, and objects to slots 2, 3 and 5.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4, object obj5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 1001100: ints go to slots 0, 1, 4 and 5, and objects to slots 2, 3, 6 and 7.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4, int i5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 1001101: ints go to slots 0, 1, 4, 5 and 7, and objects to slots 2, 3 and 6.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4, int i5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 1001110: ints go to slots 0, 1 and 4 to 6, and slot 7 is an object.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4, int i5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = i5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 1001111: ints go to slots 0, 1 and 4 to 7, so slots 2 and 3 are the only
        /// references.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4, int i5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = obj3;
            a[4] = i4;
            a[5] = i5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 1010000: ints go to slots 0, 1 and 3, and objects to slot 2 and slots 4 to 7.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, int i3, object obj4, object obj5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 1010001: ints go to slots 0, 1, 3 and 7, and objects to slot 2 and slots 4 to 6.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, int i3, object obj4, object obj5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 1010010: ints go to slots 0, 1, 3 and 6, and objects to slots 2, 4, 5 and 7.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, int i3, object obj4, object obj5, int i6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 1010011: ints go to slots 0, 1, 3, 6 and 7, and objects to slots 2, 4 and 5.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, int i3, object obj4, object obj5, int i6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = obj5;
            a[6] = i6;
            a[7] = i7;
            return a;
        }

        /// <summary>
        /// Code 1010100: ints go to slots 0, 1, 3 and 5, and objects to slots 2, 4, 6 and 7.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, int i3, object obj4, int i5, object obj6, object obj7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = obj7;
            return a;
        }

        /// <summary>
        /// Code 1010101, the highest in the run: ints go to slots 0, 1, 3, 5 and 7 and objects to
        /// slots 2, 4 and 6, for example {1, 2, a, 3, b, 4, c, 5}.
        /// </summary>
        public static object[] Arr(int i0, int i1, object obj2, int i3, object obj4, int i5, object obj6, int i7)
        {
            object[] a = new object[8];
            a[0] = i0;
            a[1] = i1;
            a[2] = obj2;
            a[3] = i3;
            a[4] = obj4;
            a[5] = i5;
            a[6] = obj6;
            a[7] = i7;
            return a;
        }
    }
}
