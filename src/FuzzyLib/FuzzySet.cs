namespace FuzzyLib
{
    // Base of every fuzzy set: holds the degree of membership (DOM), the representative
    // value used by MaxAv and the bounds that widen the variable's range.
    public abstract class FuzzySet
    {
        private float m_dDOM;

        private float m_dRepresentativeValue;

        private float m_dMinBound;

        private float m_dMaxBound;

        protected FuzzySet(float representativeValue, float minBound, float maxBound)
        {
            m_dRepresentativeValue = representativeValue;
            m_dMinBound = minBound;
            m_dMaxBound = maxBound;
        }

        public float RepresentativeValue { get { return m_dRepresentativeValue; } }

        public float MinBound { get { return m_dMinBound; } }

        public float MaxBound { get { return m_dMaxBound; } }

        // Membership of value in this set, 0..1.
        public abstract float CalculateDegreeOfMembership(float value);

        public float DegreeOfMembership
        {
            get { return m_dDOM; }
            set { m_dDOM = value < 0 ? 0 : (value > 1 ? 1 : value); }
        }

        public void Clear()
        {
            m_dDOM = 0;
        }

        // Consequent merge: keeps the larger of the current DOM and value.
        public void MergeWithDegreeOfMembership(float value)
        {
            if (value > m_dDOM)
                DegreeOfMembership = value;
        }

        public static FuzzySet CreateLeftShoulderSet(float min, float peak, float max)
        {
            return new LeftShoulderFuzzySet(min, peak, max);
        }

        public static FuzzySet CreateTriangularSet(float min, float peak, float max)
        {
            return new TriangleFuzzySet(min, peak, max);
        }

        public static FuzzySet CreateRightShoulderSet(float min, float peak, float max)
        {
            return new RightShoulderFuzzySet(min, peak, max);
        }
    }
}
