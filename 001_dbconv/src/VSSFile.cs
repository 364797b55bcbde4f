/*
 * Holds one file's name together with two flags, whether it is checked out and whether it is
 * binary, all of which can be changed after construction.
 */
namespace dbconv
{
    internal class VSSFile
    {
        public VSSFile(string name, bool bCheckedOut, bool bBinary)
        {
	    _name = name;
	    _bCheckedOut = bCheckedOut;
            _bBinary = bBinary;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool CheckedOut
        {
            get { return _bCheckedOut; }
            set { _bCheckedOut = value; }
        }

        public bool Binary
        {
            get { return _bBinary; }
            set { _bBinary = value; }
        }

        public override string ToString()
        {
            string _coStatus = "false";
            string _binaryStatus = "false";

            if (_bCheckedOut)
            {
                _coStatus = "true";
            }

            if (_bBinary)
            {
                _binaryStatus = "true";
            }

            // Formats as, for example, "a.txt: CheckedOut(true), Binary(false)", spelling each
            // flag out in lowercase.
            return _name + ": CheckedOut(" + _coStatus + "), Binary(" + _binaryStatus + ")";

        }
        /// <summary>
        /// These fields back the properties with no validation, so Name may be null or replaced at
        /// any time.
        /// </summary>
        private string _name;
        private bool _bCheckedOut;
        private bool _bBinary;

    }
}
