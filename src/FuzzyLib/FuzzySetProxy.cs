namespace FuzzyLib
{
    // Term that stands for a set of a variable; every call goes to that same set.
    public class FuzzySetProxy : FuzzyTerm
    {
        private FuzzySet m_Set;

        private FuzzySetProxy(FuzzySet set)
        {
            m_Set = set;
        }

        public static FuzzySetProxy CreateProxyForSet(FuzzySet set)
        {
            return new FuzzySetProxy(set);
        }

        public FuzzySet Set { get { return m_Set; } }

        public override float DegreeOfMembership
        {
            get { return m_Set.DegreeOfMembership; }
        }

        public override void ClearDegreeOfMembership()
        {
            m_Set.Clear();
        }

        public override void MergeWithDOM(float value)
        {
            m_Set.MergeWithDegreeOfMembership(value);
        }

        // A new proxy to the same set, never a copy of the set: rules clone their terms and
        // must still read and write the variable's own sets.
        public override object Clone()
        {
            return new FuzzySetProxy(m_Set);
        }
    }
}
