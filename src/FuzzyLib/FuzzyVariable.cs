using System.Collections.Generic;

namespace FuzzyLib
{
    // Fuzzy linguistic variable: named sets over a range that widens to fit them.
    public class FuzzyVariable
    {
        private Dictionary<string, FuzzySet> m_MemberSets = new Dictionary<string, FuzzySet>();

        private float m_dMinRange;

        private float m_dMaxRange;

        public FuzzySetProxy AddFuzzySet(string name, FuzzySet set)
        {
            if (m_MemberSets.Count == 0 || set.MinBound < m_dMinRange)
                m_dMinRange = set.MinBound;
            if (m_MemberSets.Count == 0 || set.MaxBound > m_dMaxRange)
                m_dMaxRange = set.MaxBound;
            m_MemberSets.Add(name, set);
            return FuzzySetProxy.CreateProxyForSet(set);
        }

        // Sets every set's DOM for value. Values outside the range give 0 instead of an error.
        public void Fuzzify(float value)
        {
            foreach (FuzzySet set in m_MemberSets.Values)
                set.DegreeOfMembership = set.CalculateDegreeOfMembership(value);
        }

        // Average of the representative values weighted by DOM; 0 when no set fired.
        public float DeFuzzifyMaxAv()
        {
            float bottom = 0;
            float top = 0;
            foreach (FuzzySet set in m_MemberSets.Values)
            {
                bottom += set.DegreeOfMembership;
                top += set.RepresentativeValue * set.DegreeOfMembership;
            }
            return bottom == 0 ? 0 : top / bottom;
        }

        // Centre of the area under the sets, each cut at its DOM, sampled numSamples times
        // across the range; 0 when the area is 0.
        public float DeFuzzifyCentroid(int numSamples)
        {
            float stepSize = (m_dMaxRange - m_dMinRange) / numSamples;
            float totalArea = 0;
            float sumOfMoments = 0;
            for (int samp = 1; samp <= numSamples; ++samp)
            {
                float x = m_dMinRange + samp * stepSize;
                foreach (FuzzySet set in m_MemberSets.Values)
                {
                    float contribution = System.Math.Min(set.CalculateDegreeOfMembership(x), set.DegreeOfMembership);
                    totalArea += contribution;
                    sumOfMoments += x * contribution;
                }
            }
            return totalArea == 0 ? 0 : sumOfMoments / totalArea;
        }
    }
}
