/*
 * Describes one reward: a SET or ADD rule, a dotted location that resolves to a target neuron, and
 * a value that IssueReward applies to that target. Assigning Location resolves the path at once,
 * so SourceNeuron and AchievementReference must be set first. TargetNeuron can also be assigned
 * directly.
 */
using System;

using DeepThought;

public class AchievementReward
{
    public enum ERewardRule
    {
        SET,
        ADD,
        INVALID
    }

    ERewardRule _rule;

    string _location;

    string _rewardValue;

    Neuron _sourceNeuron;
    Achievement _achievement;

    Neuron _targetNeuron;

    #region Class Members
    
    public AchievementReward()
    {

    }

    public ERewardRule Rule
    {
        get { return _rule; }
        set { _rule = value; }
    }

    /// <summary>
    /// Resolution happens in this setter, so the source neuron and the achievement must already be
    /// assigned.
    /// </summary>
    public string Location
    {
        get { return _location; }
        set
        {
            _location = value;
            ParseLocation();
        }
    }

    public string RewardValue
    {
        get { return _rewardValue; }
        set { _rewardValue = value; }
    }

    public Achievement AchievementReference
    {
        get { return _achievement; }
        set { _achievement = value; }
    }
 
    public Neuron TargetNeuron
    {
        get { return _targetNeuron; }
        set { _targetNeuron = value; }
    }

    public Neuron SourceNeuron
    {
        get { return _sourceNeuron; }
        set { _sourceNeuron = value; }
    }
    #endregion

    #region Ruley Things
    /// <summary>
    /// Matching is exact and case-sensitive. Any other text gives INVALID, and IssueReward does
    /// nothing for that rule.
    /// </summary>
    public static AchievementReward.ERewardRule StringToRule(string src)
    {
        ERewardRule rule = ERewardRule.INVALID;

        switch (src)
        {
            case "SET":
                rule = ERewardRule.SET;
                break;
            case "ADD":
                rule = ERewardRule.ADD;
                break;
        }

        return rule;
    }
    #endregion

    /// <summary>
    /// SET replaces the target's text with the reward string. ADD parses the string as a float and
    /// adds it to the target's number, so "5" turns 10 into 15; non-numeric text throws a
    /// FormatException. Both need TargetNeuron to be resolved first.
    /// </summary>
    public void IssueReward()
    {
        switch(_rule)
        {
            case ERewardRule.SET:
                _targetNeuron.Text = _rewardValue;
                break;
            case ERewardRule.ADD:
                _targetNeuron.Number += float.Parse(_rewardValue);
                break;
        }
    }

    #region Private Functions
    /// <summary>
    /// Rewrites the path the same way AchievementRequirement does, except the facade names are
    /// written as fixed StatisticsFacade and AchievementsFacade segments instead of being looked
    /// up. An unresolved path leaves TargetNeuron null and logs a warning.
    /// </summary>
    private void ParseLocation()
    {
        Neuron rootFacade = _sourceNeuron.getRoot();

        //Fix up-forwards the location
        _location = _location.Replace("statistics.", "StatisticsFacade/currentPlayer/");
        _location = _location.Replace("achievements.", "AchievementsFacade/currentPlayer/");
        _location = _location.Replace("[category]", _achievement.Category);
        _location = _location.Replace(".", "/");

        _location = rootFacade.getName() + "/" + _location;


        _targetNeuron = rootFacade.tryGetNeuron(_location);

        if (_targetNeuron == null)
        {
            UnityEngine.Debug.LogWarning("Couldn't Resolve Path: " + _location);
        }
    }
    #endregion
}
