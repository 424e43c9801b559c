/*
 * Pairs a model unit with a localized display name chosen once, in the constructor, from the
 * unit's standard.
 */
using SolvoDex.Services;
using TorleTec.Utils;

namespace SolvoDex.ViewModel
{
    public class UnitViewModel : ViewModelBase
    {
        #region Construction

        public UnitViewModel(SolvoDex.Model.Unit unit)
        {
            m_unit = unit;
            // Only INCH and MM set a name. Any other standard leaves m_locName null, so Name
            // returns null.
            switch (m_unit.UnitStandard)
            {
                case SolvoDex.Model.Unit.Standard.INCH:
                    {
                        m_locName = Constants.getLiteralString("litInches");
                        break;
                    }
                case SolvoDex.Model.Unit.Standard.MM:
                    {
                        m_locName = Constants.getLiteralString("litMM");
                        break;
                    }
            }
        }

        #endregion

        #region Properties

        public SolvoDex.Model.Unit Unit
        {
            get
            {
                return m_unit;
            }
        }

        public string Name
        {
            get
            {
                return m_locName;
            }
        }

        #endregion

        #region Implementation

        SolvoDex.Model.Unit m_unit;
        /// <summary>
        /// Set only in the constructor, so Name keeps the literal string read at construction time.
        /// </summary>
        string m_locName;

        #endregion
    }
}
