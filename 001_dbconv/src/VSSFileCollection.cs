/*
 * Stores VSSFile entries in a growable array, refusing a second entry with the same name, and lets
 * callers look one up by name or walk them in the order they were added. AddVSSFile scans for a
 * duplicate, grows the array through SetCapacity when it is full, then writes at _tail. The nested
 * enumerator reads slots 0 to _size - 1 through GetElement and shares _array and _size with the
 * collection it walks.
 */
using System;
using System.Collections;

namespace dbconv
{
    // VSSFileCollection loaded with VSS files
    internal class VSSFileCollection : ICollection
    {
        /// <summary>
        /// Starts with room for 16 entries. _tail is the next write slot; _size is the number of
        /// stored files.
        /// </summary>
        public VSSFileCollection()
        {
            this._array = new VSSFile[16];
            this._tail = 0;
            this._size = 0;
        }

        //Implement Interface ICollection
        public virtual void CopyTo(Array array, int index)
        {
            // Always throws, so entries cannot be copied out through ICollection.CopyTo.
            throw new Exception("This method is not supported in this implementation");
        }

        public virtual int Count
        {
            get { return this._size; }
        }

        public virtual Object SyncRoot
        {
            // The collection itself is the lock object, and IsSynchronized reports false.
            get { return this; }
        }

        public virtual bool IsSynchronized
        {
            get { return false; }
        }

        public virtual IEnumerator GetEnumerator()
        {
            return new VSSFileEnumerator(this);
        }

        //Add VSSFile to collection...return true if duplicate
        public virtual bool AddVSSFile(string name, bool bCheckedOut, bool bBinary)
        {
            VSSFile vssFile;
            // Walks every slot, including empty ones left after growth, and compares names with
            // case-sensitive ordinal equality; a match returns true without storing anything.
            foreach (VSSFile vfile in this._array)
            {
                if (vfile != null)
                {
                    if (name == vfile.Name)
                    {
                        return true;
                    }
                }
            }

            vssFile = new VSSFile(name, bCheckedOut, bBinary);
            // Grows only when every slot is used, so 16 full slots become 32; the _MinimumGrow
            // floor only matters for arrays shorter than four.
            if (this._size == this._array.Length)
            {
                int num = this._array.Length*2;
                if (num < this._array.Length + _MinimumGrow)
                {
                    num = this._array.Length + _MinimumGrow;
                }
                this.SetCapacity(num);
            }

            // Writes at _tail, then wraps it with the modulo. After a grow, SetCapacity has
            // set _tail to _size, so the write lands just past the copied entries.
            this._array[this._tail] = vssFile;
            this._tail = (this._tail + 1)%this._array.Length;
            this._size++;
            return false;
        }

        public void Clear()
        {
            // When _tail is above zero the stored entries sit in slots 0 to _size - 1. When it
            // is zero, either the list is empty or the array is exactly full, so the whole array
            // is cleared.
            if (this._tail > 0)
            {
                Array.Clear(this._array, 0, this._size);
            }
            else
            {
                Array.Clear(this._array, 0, this._array.Length);
                Array.Clear(this._array, 0, this._tail);
            }
            this._tail = 0;
            this._size = 0;
        }


        // get a VSSFile by its name
        public VSSFile GetVSSFile(string name)
        {
            // An empty collection throws, while a non-empty one without the name falls through to
            // return null.
            if (this._size == 0)
            {
                throw new InvalidOperationException("Collection is empty.");
            }

            foreach (VSSFile vfile in this._array)
            {
                if (vfile != null && name == vfile.Name)
                {
                    return vfile;
                }
            }
            return null;
        }

        private void SetCapacity(int capacity)
        {
            // Entries are copied to the front of the new array in the same order, so slots 0 to
            // _size - 1 keep holding the same files.
            VSSFile[] vfArray = new VSSFile[capacity];
            if (this._size > 0)
            {
                if (this._tail > 0)
                {
                    Array.Copy(this._array, 0, vfArray, 0, this._size);
                }
                else
                {
                    Array.Copy(this._array, 0, vfArray, 0, this._array.Length);
                    Array.Copy(this._array, 0, vfArray, this._array.Length, this._tail);
                }
            }
            this._array = vfArray;
            this._tail = this._size;
        }


        /// <summary>
        /// The modulo keeps the index inside the array; the enumerator only passes indexes below
        /// _size.
        /// </summary>
        internal Object GetElement(int i)
        {
            return this._array[i%this._array.Length];
        }

        ////////////////////////////////////////////////////////////
        // class VSSFileEnumerator: private to VSSFileCollection

        private class VSSFileEnumerator : IEnumerator
        {
            internal VSSFileEnumerator(VSSFileCollection ec)
            {
                this._ec = ec;
                this._index = 0;
                // The array reference marks "no current element" for Current, and _index -1 marks
                // an empty or finished walk.
                this.currentElement = this._ec._array;
                if (this._ec._size == 0)
                {
                    this._index = -1;
                }
            }


            /// <summary>
            /// With two entries, the first call yields slot 0 and sets _index to 1; the second
            /// yields slot 1 and, since 2 equals _size, sets _index to -1; the third returns false
            /// and restores the marker.
            /// </summary>
            public virtual bool MoveNext()
            {
                if (this._index < 0)
                {
                    this.currentElement = this._ec._array;
                    return false;
                }
                this.currentElement = this._ec.GetElement(this._index);
                this._index++;
                if (this._index == this._ec._size)
                {
                    this._index = -1;
                }
                return true;
            }

            /// <summary>
            /// Restores the constructor's state, so the next MoveNext starts again at slot 0.
            /// </summary>
            public virtual void Reset()
            {
                if (this._ec._size == 0)
                {
                    this._index = -1;
                }
                else
                {
                    this._index = 0;
                }
                this.currentElement = this._ec._array;
            }

            public virtual Object Current
            {
                get
                {
                    // Current throws before the first MoveNext and after MoveNext has returned
                    // false.
                    if (this.currentElement == this._ec._array)
                    {
                        if (this._index == 0)
                        {
                            throw new InvalidOperationException("Invalid Operation");
                        }
                        throw new InvalidOperationException("Invalid operation");
                    }
                    return this.currentElement;
                }
            }

            private VSSFileCollection _ec;
            private int _index;
            private Object currentElement;
        }

        private VSSFile[] _array;
        private int _size;
        private int _tail;
        private const int _MinimumGrow = 4;
    }
}
