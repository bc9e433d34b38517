using System;

namespace FuzzyLib
{
    /// <summary>
    /// Abstracts the different types of terms to reuse its behavior.
    /// The Inherited classes can be either used as Antecedent-Operator
    /// or as a Consequence-Operator.
    /// </summary>
    public abstract class FuzzyTerm : ICloneable
    {
        /// <summary>
        /// Getter function to access the DOM of the Fuzzy Term
        /// </summary>
        /// <returns>DOM of the term</returns>
        public abstract float DegreeOfMembership { get; }
        /// <summary>
        /// Clears the DOM of the Term
        /// </summary>
        public abstract void ClearDegreeOfMembership();

        /// <summary>
        /// Merges the arguments with its current DOM
        /// </summary>
        /// <param name="value">Value which should be merge with itself</param>
        public abstract void MergeWithDOM(float value);

        /// <summary>
        /// Clones the object to its type 
        /// </summary>
        /// <returns>Clone of this instance</returns>
        public abstract object Clone();
    }
}
