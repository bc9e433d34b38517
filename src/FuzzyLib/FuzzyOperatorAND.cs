/*
 * Combines fuzzy terms with AND. Reading the DOM gives the minimum over the terms, while clearing
 * and merging are passed to every term. The constructor stores clones of the terms, and Clone
 * builds a new operator from those, so each copy has its own term tree, and set proxies in it
 * still reach the variable's sets.
 */
using System.Collections.Generic;

namespace FuzzyLib
{
    // Fuzzy AND: the DOM is the smallest DOM of its terms.
    public class FuzzyOperatorAND : FuzzyTerm
    {
        private List<FuzzyTerm> m_Terms = new List<FuzzyTerm>();

        public FuzzyOperatorAND(params FuzzyTerm[] terms)
        {
            foreach (FuzzyTerm term in terms)
                m_Terms.Add((FuzzyTerm)term.Clone());
        }

        public override float DegreeOfMembership
        {
            get
            {
                // no terms gives 0
                float smallest = m_Terms.Count == 0 ? 0 : float.MaxValue;
                // With terms at 0.2 and 0.7, the loop leaves 0.2.
                foreach (FuzzyTerm term in m_Terms)
                    if (term.DegreeOfMembership < smallest)
                        smallest = term.DegreeOfMembership;
                return smallest;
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
            return new FuzzyOperatorAND(m_Terms.ToArray());
        }
    }
}
