using System;
using System.Collections.Generic;

namespace CommonTypes.Validation
{
    /// <summary>
    /// Outcome of a validation, with the outcomes of the parts it was built from in Children.
    /// </summary>
    [Serializable]
    public class ValidationResult
    {
        public ValidationResultType Type;
        public string Text;
        public string Field;
        public List<ValidationResult> Children = new List<ValidationResult>();

        public ValidationResult()
        {
        }

        public ValidationResult(ValidationResultType type, string text, string field)
        {
            Type = type;
            Text = text;
            Field = field;
        }

        /// <summary>
        /// Brings the children up to date first, then raises Type to the most severe child type;
        /// the enum runs from Undefined up to Failed, so a failed child makes this Failed.
        /// </summary>
        public void SetState()
        {
            foreach (ValidationResult child in Children)
            {
                child.SetState();
                if (child.Type > Type)
                    Type = child.Type;
            }
        }
    }
}
