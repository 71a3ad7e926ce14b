namespace BelbeTia.Servers
{
    /// <summary>
    /// One rule of a server: its name and its value.
    /// </summary>
    public class RuleData
    {
        /// <summary>
        /// The rule's name.
        /// </summary>
        private string rule;
        /// <summary>
        /// The rule's value.
        /// </summary>
        private string value;

        /// <summary>
        /// Instantiates a new instance of the RuleData.
        /// </summary>
        /// <param name="rule">The rule's name.</param>
        /// <param name="value">The rule's value.</param>
        public RuleData(string rule, string value)
        {
            this.rule = rule;
            this.value = value;
        }

        /// <summary>
        /// Gets the rule's name, which keys the rule in a RuleDataHash.
        /// </summary>
        public string Rule
        {
            get
            {
                return rule;
            }
        }
        /// <summary>
        /// Gets the rule's value.
        /// </summary>
        public string Value
        {
            get
            {
                return value;
            }
        }
    }
}
