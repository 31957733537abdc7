/*
 * Holds thirty-two string properties, t1 through t32, on a class derived from ViewModelBase. Each
 * property is backed by its own private field and preset by the constructor to the same text. Only
 * t1 checks whether the value has changed and then calls the inherited OnPropertyChanged with its
 * own name. The properties t2 through t32 store whatever is assigned and make no such call. Code
 * that depends on the base class's notification therefore gets it only for t1.
 */
using cyleLio.ViewModel;

namespace cyleLio.View
{
    public class ToothNums : ViewModelBase
    {
        /// <summary>
        /// Assigns through the properties rather than the fields, so t1's setter runs here. _t1
        /// starts as null, and "AA104" differs from null, so OnPropertyChanged("t1") is called once
        /// during construction. The other thirty-one assignments just fill their fields.
        /// </summary>
        public ToothNums()
        {

            t1 = "AA104";
            t2 = "AA104";
            t3 = "AA104";
            t4 = "AA104";
            t5 = "AA104";
            t6 = "AA104";
            t7 = "AA104";
            t8 = "AA104";
            t9 = "AA104";
            t10 = "AA104";
            t11 = "AA104";
            t12 = "AA104";
            t13 = "AA104";
            t14 = "AA104";
            t15 = "AA104";
            t16 = "AA104";
            t17 = "AA104";
            t18 = "AA104";
            t19 = "AA104";
            t20 = "AA104";
            t21 = "AA104";
            t22 = "AA104";
            t23 = "AA104";
            t24 = "AA104";
            t25 = "AA104";
            t26 = "AA104";
            t27 = "AA104";
            t28 = "AA104";
            t29 = "AA104";
            t30 = "AA104";
            t31 = "AA104";
            t32 = "AA104";

        }
        /// <summary>
        /// Each property has one backing field. Every field is null until the constructor runs, and
        /// within this class only its own property reads or writes it.
        /// </summary>
        private string _t1;
        private string _t2;
        private string _t3;
        private string _t4;
        private string _t5;
        private string _t6;
        private string _t7;
        private string _t8;
        private string _t9;
        private string _t10;
        private string _t11;
        private string _t12;
        private string _t13;
        private string _t14;
        private string _t15;
        private string _t16;
        private string _t17;
        private string _t18;
        private string _t19;
        private string _t20;
        private string _t21;
        private string _t22;
        private string _t23;
        private string _t24;
        private string _t25;
        private string _t26;
        private string _t27;
        private string _t28;
        private string _t29;
        private string _t30;
        private string _t31;
        private string _t32;
        /// <summary>
        /// Stores the value and calls OnPropertyChanged only when the new value differs from the
        /// current one, using string value comparison. Assigning equal text makes no call, and
        /// neither does assigning null while the field is already null. For example, setting t1 to
        /// "AA104" right after construction changes nothing and calls nothing.
        /// </summary>
        public string t1
        {
            get { return _t1; }
            set
            {
                if (value != _t1)
                {
                    _t1 = value;
                    OnPropertyChanged("t1");
                }
            }
        }
        /// <summary>
        /// Unlike t1, this setter assigns unconditionally and calls nothing, so repeated or equal
        /// values are simply overwritten. The properties t3 through t32 below follow the same
        /// pattern, each with its own field.
        /// </summary>
        public string t2
        {
            get { return _t2; }
            set
            {
                _t2 = value;
            }
        }
        public string t3
        {
            get { return _t3; }
            set
            {
                _t3 = value;
            }
        }
        public string t4
        {
            get { return _t4; }
            set
            {
                _t4 = value;
            }
        }
        public string t5
        {
            get { return _t5; }
            set
            {
                _t5 = value;
            }
        }
        public string t6
        {
            get { return _t6; }
            set
            {
                _t6 = value;
            }
        }
        public string t7
        {
            get { return _t7; }
            set
            {
                _t7 = value;
            }
        }
        public string t8
        {
            get { return _t8; }
            set
            {
                _t8 = value;
            }
        }
        public string t9
        {
            get { return _t9; }
            set
            {
                _t9 = value;
            }
        }
        /// <summary>
        /// The getter returns the field exactly as stored, so a null assigned here comes back as
        /// null. Nothing substitutes a default after construction.
        /// </summary>
        public string t10
        {
            get { return _t10; }
            set
            {
                _t10 = value;
            }
        }
        public string t11
        {
            get { return _t11; }
            set
            {
                _t11 = value;
            }
        }
        public string t12
        {
            get { return _t12; }
            set
            {
                _t12 = value;
            }
        }
        public string t13
        {
            get { return _t13; }
            set
            {
                _t13 = value;
            }
        }
        public string t14
        {
            get { return _t14; }
            set
            {
                _t14 = value;
            }
        }
        public string t15
        {
            get { return _t15; }
            set
            {
                _t15 = value;
            }
        }
        public string t16
        {
            get { return _t16; }
            set
            {
                _t16 = value;
            }
        }
        /// <summary>
        /// Same plain store as t2: null and empty strings are accepted without any check.
        /// </summary>
        public string t17
        {
            get { return _t17; }
            set
            {
                _t17 = value;
            }
        }
        public string t18
        {
            get { return _t18; }
            set
            {
                _t18 = value;
            }
        }
        public string t19
        {
            get { return _t19; }
            set
            {
                _t19 = value;
            }
        }
        public string t20
        {
            get { return _t20; }
            set
            {
                _t20 = value;
            }
        }
        public string t21
        {
            get { return _t21; }
            set
            {
                _t21 = value;
            }
        }
        public string t22
        {
            get { return _t22; }
            set
            {
                _t22 = value;
            }
        }
        public string t23
        {
            get { return _t23; }
            set
            {
                _t23 = value;
            }
        }
        public string t24
        {
            get { return _t24; }
            set
            {
                _t24 = value;
            }
        }
        /// <summary>
        /// There is no check on length or format, so any string replaces the constructor's preset.
        /// </summary>
        public string t25
        {
            get { return _t25; }
            set
            {
                _t25 = value;
            }
        }
        public string t26
        {
            get { return _t26; }
            set
            {
                _t26 = value;
            }
        }
        public string t27
        {
            get { return _t27; }
            set
            {
                _t27 = value;
            }
        }
        public string t28
        {
            get { return _t28; }
            set
            {
                _t28 = value;
            }
        }
        public string t29
        {
            get { return _t29; }
            set
            {
                _t29 = value;
            }
        }
        public string t30
        {
            get { return _t30; }
            set
            {
                _t30 = value;
            }
        }
        public string t31
        {
            get { return _t31; }
            set
            {
                _t31 = value;
            }
        }
        /// <summary>
        /// Like t2 through t31, this property accepts any value, including null, and raises
        /// nothing. That leaves t1 as the only property here whose changes reach OnPropertyChanged.
        /// </summary>
        public string t32
        {
            get { return _t32; }
            set
            {
                _t32 = value;
            }
        }




    }
}
