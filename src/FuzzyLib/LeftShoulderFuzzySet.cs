namespace FuzzyLib
{
    // Left shoulder set: 1 from min up to peak, falling to 0 at max.
    public class LeftShoulderFuzzySet : FuzzySet
    {
        private float m_dPeakPoint;

        private float m_dLeftOffset;

        private float m_dRightOffset;

        public LeftShoulderFuzzySet(float min, float peak, float max) :
            base((min + peak) / 2, min, max)
        {
            m_dPeakPoint = peak;
            m_dLeftOffset = peak - min;
            m_dRightOffset = max - peak;
        }

        public override float CalculateDegreeOfMembership(float value)
        {
            // flat top, peak included, so (0, 0, 50) gives 1 at 0
            if ((value <= m_dPeakPoint) && (value >= (m_dPeakPoint - m_dLeftOffset)))
                return 1;

            // falling edge; value > peak here, so the right offset is not 0
            if ((value > m_dPeakPoint) && (value < (m_dPeakPoint + m_dRightOffset)))
                return 1 - (value - m_dPeakPoint) / m_dRightOffset;

            // out of range
            return 0;
        }
    }
}
