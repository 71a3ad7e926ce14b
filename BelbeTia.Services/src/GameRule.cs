/*
 * Describes one configurable rule as a serializable tree node: a display control type, a name, a
 * value, a comparison operator, an optional formula and selected value, and child rules held in an
 * array. The properties only read and write their fields. StringToBool is a separate static helper
 * that turns text flags into booleans.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace BelbeTia.Services
{
    #region GameRule
    [Serializable]
    public class GameRule
    {
        #region XML Hierarchy
        public const string RuleFile = "server.query.xml";
        #endregion

        #region Type: ControlType / RuleOrigin
        #region ControlType
        /// <summary>
        /// Only None is given a number; the rest follow in order, so Separator is 1 and TriState is
        /// 8.
        /// </summary>
        public enum ControlType : int
        {
            None = 0,
            Separator,
            PlayerCount,
            Checkbox,
            Combobox,
            Listbox,
            NumericUpDown,
            MyCountry,
            TriState
        }
        #endregion

        /// <summary>
        /// Only the exact text "1" and, ignoring case, "yes", "on", "true", "t" or "y" give true;
        /// null, "0", an empty string and padded text such as " yes" give false, so "YES" returns
        /// true and "2" returns false.
        /// </summary>
        public static bool StringToBool(string value)
        {
            if(value ==null)
                return false;
            if(string.Compare(value, "1") == 0)
                return true;
            if(string.Compare(value, "yes", true) == 0)
                return true;
            if(string.Compare(value, "on", true) == 0)
                return true;
            if(string.Compare(value, "true", true) == 0)
                return true;
            if(string.Compare(value, "t", true) == 0)
                return true;
            if(string.Compare(value, "y", true) == 0)
                return true;
            return false;
        }

        #region Rule Origin
        public enum RuleOrigin : int
        {
            Common = 0,
            GameSpecific,
            UserAdded
        }
        #endregion
        #endregion

        #region Constructors
        public GameRule() { }

        /// <summary>
        /// Value, Formula and SelectedValue stay null here, and compare replaces the "=" default
        /// even when null is passed.
        /// </summary>
        public GameRule(string name, ControlType controlType, RuleOrigin origin, string compare)
        {
            this.Name = name;
            this.control = controlType;
            this.Origin = origin;
            this.compare = compare;
        }
        #endregion

        #region Member Variables
        private string name;
        private ControlType control = ControlType.None;
        private string m_value;
        private string compare = "=";
        private string formula = null;
        private string selectedValue;

        /// <summary>
        /// Starts as an empty array, so a new rule's children can be walked without a null check
        /// until Children is set to null.
        /// </summary>
        private GameRule[] children = new GameRule[0];
        private RuleOrigin ruleOrigin;
        #endregion

        #region Member Properties
        [DefaultValue("")]
        public string Name
        {
            get {return name;}
            set {name = value;}
        }

        [DefaultValue(ControlType.None)]
        public ControlType Control
        {
            get {return control;}
            set {control = value;}
        }

        [DefaultValue("")]
        public string Value
        {
            get {return m_value;}
            set {m_value = value;}
        }

        /// <summary>
        /// XmlSerializer leaves out a Compare equal to this default, so a rule from the
        /// parameterless constructor writes no Compare element.
        /// </summary>
        [DefaultValue("=")]
        public string Compare
        {
            get {return compare;}
            set {compare = value;}
        }

        [DefaultValue("")]
        public string Formula
        {
            get {return formula;}
            set {formula = value;}
        }

        [DefaultValue("")]
        public string SelectedValue
        {
            get {return selectedValue;}
            set {selectedValue = value;}
        }

        public GameRule[] Children 
        {
            get {return this.children;}
            set {this.children = value;}
        }

        /// <summary>
        /// XmlIgnore keeps Origin out of XML, so a deserialized rule holds Common, the zero value,
        /// until code sets it.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public RuleOrigin Origin
        {
            get {return ruleOrigin;}
            set {ruleOrigin = value;}
        }
        #endregion
    }
    #endregion
}
