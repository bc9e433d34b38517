namespace FuzzyLib
{
    /// <summary>
    /// Implemts Right Shoulder Fuzzy Set 
    /// </summary>
    public class RightShoulderFuzzySet : FuzzySet
    {
        ///<summary>
        /// make sure that the readonly fields of the super class are set before they are accessed
        /// after super construction DoSomethingHarmlessBeforSensitiveSuperConstructorAction
        /// in this case calculate the middle mass
        /// </summary>
        public float m_dPeakPoint;

        public float m_dLeftOffset;

        public float m_dRightOffset;

        /// <summary>
        /// contructor 
        /// </summary>
        /// <param name="min"></param>
        /// <param name="peak"></param>
        /// <param name="max"></param>
        public RightShoulderFuzzySet(float min, float peak, float max) :
            base((peak + (max - peak) + peak) / 2, min, max)
        {
            // calculate defaul members
            m_dPeakPoint = peak;
            // The value passed to the base simplifies to (peak + max) / 2. For example, peak 10
            // and max 20 give 15.
            m_dLeftOffset = peak - min;
            m_dRightOffset = max - peak;
        }

        /// <summary>
        /// Calculates the distance between the peak and the right offet
        /// may return 1 if both are zero
        /// </summary>
        /// <param name="value">value to calculate</param>
        /// <returns>Degree of membership </returns>
        public override float CalculateDegreeOfMembership(float value)
        {
            // make sure not to devide by 0
            
            if ((m_dRightOffset == 0 && m_dPeakPoint == value) ||
                 (m_dLeftOffset == 0 && m_dPeakPoint == value))
               return 1;

            // find DOM if left of center 
            if ((value <= m_dPeakPoint) && (value > (m_dPeakPoint - m_dLeftOffset)))
            {
                // Only reached when LeftOffset > 0, since value must lie in (peak - leftOffset,
                // peak]. A zero offset cannot divide here.
                float grad = 1.0f / m_dLeftOffset;

                // Rises linearly from 0 at min to 1 at peak. For example, min 0, peak 10 and value
                // 5 give 0.5.
                return grad * (value - (m_dPeakPoint - m_dLeftOffset));
            }
            // find DOM if right of center 
            else if ((value > m_dPeakPoint) && (value <= (m_dPeakPoint + m_dRightOffset)))
            {
                // Flat top: everything from just above peak up to max is full membership. Values
                // above max give 0.
                return 1;
            }

            // out of range
            return 0;
        }
    }
}
