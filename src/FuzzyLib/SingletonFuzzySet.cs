namespace FuzzyLib
{
    /// <summary>
    /// Implements singleton fuzzyp set
    /// </summary>
    public class SingletonFuzzySet : FuzzySet
    {
        // make sure that the readonly fields of the super class are set before they are accessed
        // after super construction DoSomethingHarmlessBeforSensitiveSuperConstructorAction
        // in this case calculate the middle mass

        // the points to calculate dom as we do not need min and max we skip them
        private float m_dMidPoint;
        private float m_dLeftOffset;
        private float m_dRightOffset;

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="min"></param>
        /// <param name="peak"></param>
        /// <param name="max"></param>
        public  SingletonFuzzySet(float min, float peak, float max) :
            base(peak, min, max)
        {
            // The offsets rebuild min and max, so the accepted interval is exactly [min, max]. The
            // base gets peak as its representative value.
            m_dMidPoint = peak;
            m_dLeftOffset = peak - min;
            m_dRightOffset = max - peak;
        }

        /// <summary>
        /// Calculates the distance between outmost points
        /// </summary>
        /// <param name="value">value to calculate</param>
        /// <returns>Degree of membership for the requested variable</returns>
        public override float CalculateDegreeOfMembership(float value)
        {
            // find DOM if left of center
            if ((value >= (m_dMidPoint - m_dLeftOffset)) && (value <= (m_dMidPoint + m_dRightOffset)))
            {
                // All-or-nothing membership: 1 anywhere in [min, max], bounds included, and 0
                // outside. There is no slope.
                return 1;
            }

            // out of range of this FLV, return zero
            return 0;
        }
    }
}
