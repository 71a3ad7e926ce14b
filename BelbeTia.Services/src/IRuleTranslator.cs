/*
 * Maps a rule, and a value of that rule, within a given context to readable names, titles and
 * descriptions.
 */
namespace BelbeTia.Services
{
    public interface IRuleTranslator
    {
        string RuleCommonName(string context, string rule);
        string RuleTitle(string context, string rule);
        string RuleDescription(string context, string rule);

        string RuleValueTitle(string context, string rule, string value);
        string RuleValueDescription(string context, string rule, string value);
    }
}
