/*
 * Models one achievement condition: a location path, a comparison rule and a comparison value,
 * backed by a RequirementNode that stores the completed flag and an optional timestamp. The
 * constructor links the requirement and its node both ways. Assigning AchievementReference
 * resolves the location against the neuron tree and adds the node as an observer of the referenced
 * value, so Location and Rule must already be set at that point. After that, the node forwards
 * events into OnNeuronChanged or OnSelfNeuronChanged. Both latch the requirement as met, set
 * progress to 1 and ask the owning achievement to re-evaluate.
 */
using System;

using UnityEngine;

using DeepThought;

public class AchievementRequirement
{
    /// <summary>
    /// StringToRule never produces DEFAULT; the facade assigns it as a master rule when none is
    /// given or the given one is invalid. TestValue treats IGNORE, DEFAULT and INVALID as never
    /// satisfied.
    /// </summary>
    public enum ERequirementRule
    {
        EQUALS,
        NOT_EQUALS,
        GREATER_THAN,
        LESS_THAN,
        GREATER_THAN_OR_EQUALS,
        LESS_THAN_OR_EQUALS,
        IGNORE,
        DEFAULT,
        INVALID
    }

    /// <summary>
    /// A latched flag: nothing here sets it back to false, and once it is true OnNeuronChanged
    /// stops calling TestValue.
    /// </summary>
    bool _requirementMet = false;
	Achievement _achievementRef;

	public string _location;
	public ERequirementRule _rule;
	public string _comparisonValue;

    /// <summary>
    /// Ranges from 0 to 1. Only the two greater-than rules report values in between; every other
    /// rule jumps straight from 0 to 1.
    /// </summary>
    float _requirementProgress = 0;

	RequirementNode _requirementNeuron;

    #region Class Members
    
    /// <summary>
    /// The back reference lets RequirementNode forward its change and message events to this
    /// object, so it must be set before the node sees any event.
    /// </summary>
    public AchievementRequirement(RequirementNode reqNeuron)
    {
        _requirementNeuron = reqNeuron;
        reqNeuron.RequirementReference = this;
    }

    public string Location
    {
        get { return _location; }
        set { _location = value; }
    }

    public ERequirementRule Rule
    {
        get { return _rule; }
        set { _rule = value; }
    }

    public string RuleValue
    {
        get { return _comparisonValue; }
        set { _comparisonValue = value; }
    }

    public float Progress
    {
        get { return _requirementProgress; }
    }

    public bool HasCompleted
    {
        get { return _requirementMet; }
    }

    /// <summary>
    /// The setter runs ParseLocation, which reads Rule, Location and the achievement's Category, so
    /// these must be filled first. Each assignment rewrites Location in place into the resolved
    /// path.
    /// </summary>
    public Achievement AchievementReference
    {
        get { return _achievementRef; }
        set 
        { 
            _achievementRef = value; 
            ParseLocation();
        }
    }
    
	public RequirementNode RequirementNeuronReference
	{
		get { return _requirementNeuron; }
	}
	
	/// <summary>
	/// Reads the node's completedTimestamp child as a DateTime.ToBinary value. A missing child, or
	/// text that does not parse as a long, gives DateTime.MinValue.
	/// </summary>
	public DateTime GetCompletedTimestamp
	{
		get 
		{
			Neuron n = _requirementNeuron.tryGetChild("completedTimestamp");
			DateTime time;
			if(n != null)
			{
				long tick;
				bool parseSucceeded = long.TryParse(n.Text, out tick);
				time = parseSucceeded ? DateTime.FromBinary(tick) : DateTime.MinValue;
			}
			else { time = DateTime.MinValue; }
			
			return time;
		}
	}
    #endregion

    #region Ruley Things
    /// <summary>
    /// Accepts either a symbol or a word for each comparison; for example "&gt;=" and
    /// "moreThanEqualTo" both give GREATER_THAN_OR_EQUALS. Matching is case-sensitive, and any
    /// other text, including null, gives INVALID.
    /// </summary>
    public static ERequirementRule StringToRule(string src)
    {
        ERequirementRule rule = ERequirementRule.INVALID;

        switch(src)
        {
            case "==":
                rule = ERequirementRule.EQUALS;
                break;
            case "equal":
                rule = ERequirementRule.EQUALS;
                break;
            case "!=":
                rule = ERequirementRule.NOT_EQUALS;
                break;
            case "notEqual":
                rule = ERequirementRule.NOT_EQUALS;
                break;
            case ">":
                rule = ERequirementRule.GREATER_THAN;
                break;
            case "greaterThan":
                rule = ERequirementRule.GREATER_THAN;
                break;
            case "<":
                rule = ERequirementRule.LESS_THAN;
                break;
            case "lessThan":
                rule = ERequirementRule.LESS_THAN;
                break;
            case ">=":
                rule = ERequirementRule.GREATER_THAN_OR_EQUALS;
                break;
            case "moreThanEqualTo":
                rule = ERequirementRule.GREATER_THAN_OR_EQUALS;
                break;
            case "<=":
                rule = ERequirementRule.LESS_THAN_OR_EQUALS;
                break;
            case "lessThanEqualTo":
                rule = ERequirementRule.LESS_THAN_OR_EQUALS;
                break;
            case "IGNORE":
                rule = ERequirementRule.IGNORE;
                break;
        }

        return rule;
    }
    #endregion
    #region Event Responses
    /// <summary>
    /// Handles changes to the requirement's own node, which RequirementNode.onChange forwards. A
    /// node whose Boolean is true marks the requirement met without running any comparison. The
    /// achievement is re-evaluated on every call, whether or not anything changed.
    /// </summary>
    public void OnSelfNeuronChanged(Neuron changedNeuron)
    {
        if(changedNeuron.Boolean && !_requirementMet)
        {
            _requirementProgress = 1;
            _requirementMet = true;
			
            SetRequirementTimestamp();
        }
		
		_achievementRef.ReEvaluateRequirements();
    }

    /// <summary>
    /// Handles a new value from the observed location. The comparison runs only while the
    /// requirement is unmet. The returned flag tells RequirementNode whether to set its own Boolean
    /// to true.
    /// </summary>
    public bool OnNeuronChanged(Neuron changedNeuron)
    {
        if(!_requirementMet && TestValue(changedNeuron))
        {
            _requirementMet = true;
			
            SetRequirementTimestamp();
            _requirementProgress = 1;
        }

        _achievementRef.ReEvaluateRequirements();

        return _requirementMet;
    }

    public override string ToString()
    {
        return _location + " " + _rule.ToString() + " " + _comparisonValue;
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// Compares the observed neuron's text with _comparisonValue under _rule and updates progress
    /// as a side effect, even when the test fails. The numeric rules call float.Parse on both
    /// strings, so non-numeric text throws a FormatException.
    /// </summary>
    private bool TestValue(Neuron valueNeuron)
    {
        bool success = false;
        string value = valueNeuron.Text;

		if(valueNeuron.getType() == "Neuron")
		{
			value = valueNeuron.Text;
		}

        switch (_rule)
        {
            case ERequirementRule.EQUALS:
                success = value == _comparisonValue;

                if(success)
                {
                    _requirementProgress = 1;
                }

                break;
            case ERequirementRule.NOT_EQUALS:
                success = value != _comparisonValue;

                if(success)
                {
                    _requirementProgress = 1;
                }

                break;
            // Progress divides by one more than the threshold because the value must exceed it.
            // With a threshold of 10, a value of 5 gives 5/11, about 0.45, and 11 gives exactly 1.
            // A threshold of 0 or below has no useful ratio, so progress only jumps to 1 on
            // success.
            case ERequirementRule.GREATER_THAN:
                success = (float.Parse(value) > float.Parse(_comparisonValue));

                if(float.Parse(_comparisonValue) > 0)
                {
                    _requirementProgress = Mathf.Clamp01((float.Parse(value) / (float.Parse(_comparisonValue) + 1)));
                }
                else if(success)
                {
                    _requirementProgress = 1;
                }

                break;
            case ERequirementRule.LESS_THAN:
                success = (float.Parse(value) < float.Parse(_comparisonValue));

                if(success)
                {
                    _requirementProgress = 1;
                }

                break;
            // Reaching the threshold itself counts here, so the ratio is value divided by
            // threshold: a threshold of 20 and a value of 5 give 0.25. A threshold of zero skips
            // the division.
            case ERequirementRule.GREATER_THAN_OR_EQUALS:
                success = (float.Parse(value) >= float.Parse(_comparisonValue));

                if(float.Parse(_comparisonValue) != 0)
                {
                    _requirementProgress = Mathf.Clamp01(float.Parse(value) / float.Parse(_comparisonValue));
                }
                else if(success)
                {
                    _requirementProgress = 1;
                }

                break;
            case ERequirementRule.LESS_THAN_OR_EQUALS:
                success = (float.Parse(value) <= float.Parse(_comparisonValue));

                if(success)
                {
                    _requirementProgress = 1;
                }

                break;
        }

        return success;
    }

    /// <summary>
    /// Writes DateTime.Now in ToBinary form to the node's completedTimestamp child, creating the
    /// child if needed. Does nothing unless the achievement settings turned timestamps on.
    /// </summary>
    private void SetRequirementTimestamp()
    {
        if (AchievementsFacade.UsesTimestamps)
        {
            Neuron n = _requirementNeuron.getChild("completedTimestamp", true);
            n.Text = DateTime.Now.ToBinary().ToString();
        }
    }
    
	/// <summary>
	/// Turns a dotted location into a tree path. "statistics." and "achievements." become the
	/// facade's path followed by currentPlayer, "[category]" becomes the achievement's category,
	/// the remaining dots become slashes, and the root's name is prepended. For example,
	/// "achievements.[category].x" in category "combat" becomes root/&lt;achievements
	/// path&gt;/currentPlayer/combat/x. IGNORE requirements return at once because they may have no
	/// location.
	/// </summary>
	private void ParseLocation()
	{
		if(Rule == ERequirementRule.IGNORE)
		{
			return;
		}
		
		Neuron rootFacade = _requirementNeuron.getRoot();

		//Fix up-forwards the location
		_location = _location.Replace("statistics.", Facades<StatisticsFacade>.Instance.getPath() + "/currentPlayer/");
		_location = _location.Replace("achievements.", Facades<AchievementsFacade>.Instance.getPath() + "/currentPlayer/");
		_location = _location.Replace("[category]", _achievementRef.Category);
		_location = _location.Replace(".", "/");

        _location = rootFacade.getName() + "/" + _location;
        Neuron referenceNeuron = rootFacade.tryGetNeuron(_location);

		//Set our reference and observe the referenced value
		if(referenceNeuron != null && _requirementNeuron != null)
		{
			// Observing the referenced value is the only link between that location and this
			// requirement. If the path does not resolve, the requirement can still be completed
			// through its own node.
			_requirementNeuron.RequirementReference = this;
			referenceNeuron.getValue(true).addObserver(_requirementNeuron);
		}
		else
		{
			Debug.LogWarning("Couldn't resolve location: " + _location);
		}
	}
    #endregion
}
