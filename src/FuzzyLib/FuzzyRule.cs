using System.Linq;

namespace FuzzyLib
{
    /// <summary>
    /// IMPORTANT: THIS IS NOT A REAL FUZZY RULE 
    /// this class is based on the rule class of the example implementation to reduce the cognitive stress
    /// thus it stores the antecedent and the giving consequence 
    /// 
    /// A conclusion from the antecedent will be drawn at the next calculate call
    /// </summary>
    public class FuzzyRule
    {
        /// <summary>
        /// Holds the fuzzy antecedent
        /// </summary>
        private FuzzyTerm _antecedent;
        /// <summary>
        /// holds the fuzzy consequence
        /// </summary>
        private FuzzyTerm _consequence;

        /// <summary>
        /// Constructor of the Fuzzy Rule 
        /// </summary>
        /// <param name="antecedent">Antecedent that should be analyzed</param>
        /// <param name="consequence">Consequence of the antecedent</param>
        public FuzzyRule(FuzzyTerm antecedent, FuzzyTerm consequence)
        {
            // Clone the rule so inputvalues of multiple calculation rounds does not 
            // interferre with eachother
            _antecedent = antecedent.Clone() as FuzzyTerm;
            // The rule works only on what Clone returned. Callers may go on using the terms they
            // passed in.
            _consequence = consequence.Clone() as FuzzyTerm;
        }

        /// <summary>
        /// Sets the confience of the giving consequence to zero
        /// </summary>
        public void SetConfidenceOfConsequentToZero()
        {
            // FuzzyModule calls this before every evaluation round, so merges start from zero.
            _consequence.ClearDegreeOfMembership();
        }

        /// <summary>
        /// Calculates the Degree of membership and merges it with the consequence saved in field.
        /// The calculated values contained in the consequence
        /// </summary>
        public void Calculate()
        {
            // The antecedent's degree must already reflect the latest Fuzzify calls. When several
            // rules share a consequent, each one merges into it.
            _consequence.MergeWithDOM(_antecedent.DegreeOfMembership);
        }

    }

}
