using System.Collections.Generic;

namespace FuzzyLib
{
    /// <summary>
    /// Fuzzy Module
    /// Represents an inference Module consiating of fuzzy variables and rules
    /// </summary>
    public class FuzzyModule
    {
        // How many samples the module takes 
        // when using SmareCentroidDefuzzyfier
        private const int NumSamples = 15;

        /// <summary>
        /// Contains the Fuzzy Linguistic Variables of the Module
        /// </summary>
        private Dictionary<string, FuzzyVariable> m_Variables = new Dictionary<string, FuzzyVariable>();
        /// <summary>
        /// Contains the all rules of the Module
        /// </summary>
        private List<FuzzyRule> m_Rules = new List<FuzzyRule>();

        /// <summary>
        /// Sets the confidence of all consequents to  zero 
        /// </summary>
        private void SetConfidencesOfConsequentsToZero()
        {
            foreach (FuzzyRule rule in m_Rules)
            {
                rule.SetConfidenceOfConsequentToZero();
            }
        }

        /// <summary>
        /// Creates a new Fuzzy Linguistic Variable and saves it at the FuzzyModule
        /// </summary>
        /// <param name="varName">Name of the variable</param>
        /// <returns>reference the the created fuzzy linguistic variable</returns>
        public FuzzyVariable CreateFLV(string varName)
        {
            // Create the new variable and
            m_Variables.Add(
                varName,
                new FuzzyVariable());
            // return it
            return m_Variables[varName];
        }

        /// <summary>
        /// Creates a fuzzy rule based on thte two arguments and saves it for later calculation
        /// </summary>
        /// <param name="antecedent"></param>
        /// <param name="consequence"></param>
        public void AddRule(FuzzyTerm antecedent, FuzzyTerm consequence)
        {
            // The rule keeps clones of both terms, not the instances passed in.
            m_Rules.Add(new FuzzyRule(antecedent, consequence));
        }

        /// <summary>
        /// Calculates the DOM of all sets in the variable
        /// </summary>
        /// <param name="nameOfFLV">key of the fuzzy linguistic variable</param>
        /// <param name="value">value to calculate the varable to</param>
        public void Fuzzify(string nameOfFLV, float value)
        {
            //we have only missed if there is no FLV
            m_Variables[nameOfFLV].Fuzzify(value);
        }

        /// <summary>
        /// Calcualtes the result of the module based on all rules of the module
        /// </summary>
        /// <param name="key">key of the fuzzy linguistic variable to calculate</param>
        /// <param name="method">method to use for defuzzification</param>
        /// <returns>Calculated result of the module</returns>
        public float DeFuzzify(string key, DefuzzifyMethod method = DefuzzifyMethod.CENTROID)
        {
            // Calculate merges into the consequents, so they are cleared first. Otherwise results
            // from an earlier DeFuzzify would carry into this one.
            SetConfidencesOfConsequentsToZero();

            // Each rule merges its antecedent's current degree into its consequent. Call Fuzzify
            // on the input variables before this.
            foreach (FuzzyRule rule in m_Rules)
            {
                rule.Calculate();
            }

            switch (method)
            {
                case DefuzzifyMethod.CENTROID:
                    // Samples the variable NumSamples (15) times. A key that was never created
                    // throws KeyNotFoundException.
                    return m_Variables[key].DeFuzzifyCentroid(NumSamples);
                case DefuzzifyMethod.MAX_AV:
                    return m_Variables[key].DeFuzzifyMaxAv();
                default:
                    // An unknown method gives 0 rather than an error.
                    return 0;
            }

        }
    }
}
