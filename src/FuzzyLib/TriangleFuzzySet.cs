namespace FuzzyLib
{
    // Triangular set: 0 at min, 1 at peak, 0 at max.
    public class TriangleFuzzySet : FuzzySet
    {
        private float m_dPeakPoint;

        private float m_dLeftOffset;

        private float m_dRightOffset;

        public TriangleFuzzySet(float min, float peak, float max) :
            base(peak, min, max)
        {
            m_dPeakPoint = peak;
            m_dLeftOffset = peak - min;
            m_dRightOffset = max - peak;
        }

        public override float CalculateDegreeOfMembership(float value)
        {
            // a zero offset (e.g. 1, 1.5, 1.5) still gives 1 at the peak
            if (value == m_dPeakPoint)
                return 1;

            // rising edge; value < peak here, so the left offset is not 0
            if ((value < m_dPeakPoint) && (value >= (m_dPeakPoint - m_dLeftOffset)))
                return (value - (m_dPeakPoint - m_dLeftOffset)) / m_dLeftOffset;

            // falling edge; value > peak here, so the right offset is not 0
            if ((value > m_dPeakPoint) && (value < (m_dPeakPoint + m_dRightOffset)))
                return 1 - (value - m_dPeakPoint) / m_dRightOffset;

            // out of range
            return 0;
        }
    }
}
