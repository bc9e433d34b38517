/*
 * Combines fuzzy terms with OR. Reading the DOM gives the maximum over the terms, and clearing and
 * merging are passed to every term. Terms are cloned in the constructor and again by Clone, so
 * proxies in a copy still reach the variable's own sets.
 */
using System.Collections.Generic;

namespace FuzzyLib
{
    // Fuzzy OR: the DOM is the largest DOM of its terms, 0 when there are none.
    public class FuzzyOperatorOR : FuzzyTerm
    {
        private List<FuzzyTerm> m_Terms = new List<FuzzyTerm>();

        public FuzzyOperatorOR(params FuzzyTerm[] terms)
        {
            foreach (FuzzyTerm term in terms)
                m_Terms.Add((FuzzyTerm)term.Clone());
        }

        public override float DegreeOfMembership
        {
            get
            {
                // Starting at 0 also floors the result; for example, terms at 0.2 and 0.7 give
                // 0.7.
                float largest = 0;
                foreach (FuzzyTerm term in m_Terms)
                    if (term.DegreeOfMembership > largest)
                        largest = term.DegreeOfMembership;
                return largest;
            }
        }

        public override void ClearDegreeOfMembership()
        {
            foreach (FuzzyTerm term in m_Terms)
                term.ClearDegreeOfMembership();
        }

        public override void MergeWithDOM(float value)
        {
            foreach (FuzzyTerm term in m_Terms)
                term.MergeWithDOM(value);
        }

        public override object Clone()
        {
            return new FuzzyOperatorOR(m_Terms.ToArray());
        }
    }
}
