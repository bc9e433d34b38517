namespace FuzzyLib
{   
    /// <summary>
    /// Very Fuzzy Operator can be used to emphasize on a certain region
    /// </summary>
    public class VeryFuzzyOperator : FuzzyTerm
    {
        private FuzzySet m_Set;

        /// <summary>
        /// Constructor of the very Fuzzy operator 
        /// </summary>
        /// <param name="proxy">proxy which holds the reference of the used set</param>
        public VeryFuzzyOperator(FuzzySetProxy proxy)
        {
            m_Set = proxy.Set;
        }

        /// <summary>
        /// Getter to access the nessesarily calculated DOM
        /// </summary>
        /// <returns>DOM of the proxy</returns>
        public override float DegreeOfMembership
        {
            // Squares the set's degree to sharpen it. For example, 0.5 becomes 0.25, while 0 and 1
            // stay the same.
            get { return m_Set.DegreeOfMembership * m_Set.DegreeOfMembership; }
        }

        /// <summary>
        /// Clears the Degree of the proxy -> delegation
        /// </summary>
        public override void ClearDegreeOfMembership()
        {
            // Clears the wrapped set itself, so anything else holding that set sees it cleared.
            m_Set.Clear();
        }

        /// <summary>
        /// Merges the DOM of the variable with the given argument -> delegation
        /// </summary>
        /// <param name="value">value to merge with</param>
        public override void MergeWithDOM(float value)
        {
            // Used as a consequent, the incoming value is squared too. For example, 0.8 merges as
            // 0.64.
            m_Set.MergeWithDegreeOfMembership(value * value);
        }

        /// <summary>
        /// Clone the fuzzy operator
        /// </summary>
        /// <returns>Reference to the cloned fuzzy operator</returns>
        public override object Clone()
        {
            // The clone wraps m_Set through a new proxy instead of copying the set.
            return new VeryFuzzyOperator(FuzzySetProxy.CreateProxyForSet(m_Set));
        }
    }
}
