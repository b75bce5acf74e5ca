using System;
using UnityEngine;
using System.Collections.Generic;

using DeepThought;

/// <summary>
/// Doubles as a neuron and a standard c# object
/// Used for putting achievements into a list
/// </summary>
public class AchievementNode: Neuron
{
	private Achievement _achievementRef;
	
	public AchievementNode(Neuron parent, CreationParameters parameters): base(parent, parameters)
	{}
	
	/// <summary>
	/// Gets or sets the reference to the corresponding achievement c# object.
	/// </summary>
	/// <value>
	/// The achievement reference.
	/// </value>
	public Achievement AchievementReference
	{
		get {return _achievementRef;}
		set {_achievementRef = value;}
	}
	
	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);
		
		string value = messageItem.getName();
		switch (value)
		{
		default:
			break;
		}
	}
}

/// <summary>
/// Holds all of the info about an achievement from the definition file as well as the value file,
/// along with arrays of rewards and requirements
/// </summary>
public class Achievement
{	
	private float _completedScalar = 0.0f;
	private Neuron _definitionNode;
	private Neuron _valueNode;
	private float _masterRuleValue;
	private AchievementRequirement.ERequirementRule _masterRequirementRule;
	
	private string _key;
	private string _category;
	private List<string> _tags = new List<string>();
	
	private List<AchievementRequirement> _requirements = new List<AchievementRequirement>();
	private List<AchievementReward> _rewards = new List<AchievementReward>();
	
	public Achievement(Neuron definitionNode)
	{
		_key = definitionNode.getName();
		
		_definitionNode = definitionNode;
		
		(_definitionNode as AchievementNode).AchievementReference = this;
	}
	
	/// <summary>
	/// Gets or sets the category.
	/// </summary>
	/// <value>
	/// The category the achievement belongs to
	/// </value>
	public string Category
	{
		get { return _category; }
		set { _category = value; }
	}
	
	/// <summary>
	/// Gets the key.
	/// </summary>
	/// <value>
	/// The key representing the achievement.
	/// </value>
	public string Key
	{
		get { return _key; }
	}
	
	/// <summary>
	/// Gets the name.
	/// </summary>
	/// <value>
	/// The name.
	/// </value>
	public string Name
	{
		get { return _key; }
	}
	
	/// <summary>
	/// Gets the requirements necessary for completing the achievement.
	/// </summary>
	/// <value>
	/// The requirements needed to complete the achievemnt.
	/// </value>
	public List<AchievementRequirement> Requirements
	{
		get { return _requirements; }
	}
	
	/// <summary>
	/// Gets the achievements' rewards when completing.
	/// </summary>
	/// <value>
	/// The rewrds for completing the achievement.
	/// </value>
	public List<AchievementReward> Rewards
	{
		get { return _rewards; }
	}
	
	/// <summary>
	/// Gets or sets the master rule value.
	/// </summary>
	/// <value>
	/// The master rule value.
	/// </value>
	public float MasterRuleValue
	{
		get { return _masterRuleValue; }
		set { _masterRuleValue = value;}
	}
	
	/// <summary>
	/// Gets or sets the master requirement rule for completing the achievement.
	/// </summary>
	/// <value>
	/// The master requirement rule.
	/// </value>
	public AchievementRequirement.ERequirementRule MasterRequirementRule
	{
		get { return _masterRequirementRule; }
		set { _masterRequirementRule = value;}
	}
	
	/// <summary>
	/// Gets the progress towards completion of the achievement as a value between 0 - 1
	/// </summary>
	/// <value>
	/// The progress.
	/// </value>
	public float Progress
	{
		get { return _completedScalar; }
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance has completed the achievement.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance has completed; otherwise, <c>false</c>.
	/// </value>
	public bool HasCompleted
	{
		get { return _valueNode.Boolean; }
	}
	
	/// <summary>
	/// Gets or sets the tags for the achievement.
	/// </summary>
	/// <value>
	/// The tags.
	/// </value>
	public List<string> Tags
	{
		get { return _tags; }
		set { _tags = value; }
	}
	
	/// <summary>
	/// Gets the definition node related to the achievement.
	/// </summary>
	/// <value>
	/// The definition node.
	/// </value>
	public Neuron DefinitionNode
	{
		get { return _definitionNode; }
	}
	
	/// <summary>
	/// Gets the value node related to the achievement.
	/// </summary>
	/// <value>
	/// The value node.
	/// </value>
	public Neuron ValueNode
	{
		get { return _valueNode; }
		set { _valueNode = value; }
	}
	
	/// <summary>
	/// Get achievement completion time stamp.  Will return DateTime.minValue if the achievement is not yet completed.
	/// </summary>
	/// <value>
	/// The completed time stamp.
	/// </value>
	public DateTime GetCompletedTimestamp
	{
		get
		{
			Neuron timestampNode = _valueNode.tryGetChild("completedTimestamp");
			
			DateTime completedTime;
			if (timestampNode != null)
			{
				long binaryTime;
				bool success = long.TryParse(timestampNode.Text, out binaryTime);
				completedTime = success ? DateTime.FromBinary(binaryTime) : DateTime.MinValue;
			}
			else
			{
				completedTime = DateTime.MinValue;
			}
			
			return completedTime;
		}
	}
	
	/// <summary>
	/// Determines whether this instance has tag the specified tag string;
	/// </summary>
	public bool HasTag(string tag)
	{
		return _tags.Contains(tag);
	}
	
	public Neuron GetFriendAchievementNode(string friendName)
	{
		Neuron friendRoot = Facades<AchievementsFacade>.Instance.getRoot();
		
		string path = Facades<AchievementsFacade>.Instance.getPath()+"/friends/"+friendName+"/"+_category+"/"+_key;
		
		Neuron friendAchievementNode = friendRoot.tryGetNeuron(path);
		
		return friendAchievementNode;
	}
	
	public bool HasFriendCompleted(string friendName)
	{
		Neuron friendAchievementNode = GetFriendAchievementNode(friendName);
		
		if (friendAchievementNode == null)
		{
			return false;
		}
		
		return friendAchievementNode.Boolean;
	}
	
	/// <summary>
	/// Re-evaluates requirements of the achievement
	/// </summary>
	public void ReEvaluateRequirements()
	{
		ReEvaluateRequirements(false);
	}
	
	/// <summary>
	/// Re-evaluates the requireemnts of the achievemnt.
	/// </summary>
	/// <param name='fromSave'>
	/// Do not perform any callbacks when loading achievement state from a save.
	/// </param>
	public void ReEvaluateRequirements(bool fromSave)
	{
		if (_valueNode.Boolean && !fromSave)
		{  	// don't try to complete an already completed achievement
			return;
		}
		
		// Evaluate all requirements
		bool check = true;
		
		// with percentage logic
		if (_masterRequirementRule == AchievementRequirement.ERequirementRule.DEFAULT)
		{
			float progress = 0.0f;
			foreach (AchievementRequirement req in _requirements)
			{
				if (!req.HasCompleted)
				{
					check = false;
				}
				progress += req.Progress;
			}
			
			if (_requirements.Count > 0)
			{
				_completedScalar = progress / _requirements.Count;
			}
		}
		// with composite logic
		else
		{	
			int reqsCompleted = 0;
			foreach (AchievementRequirement req in _requirements)
			{
				if (req.HasCompleted)
				{
					reqsCompleted++;
				}
			}
			
			if (_masterRequirementRule == AchievementRequirement.ERequirementRule.EQUALS)
			{
				check = (reqsCompleted == _masterRuleValue);
				if (check)
				{
					_completedScalar = 1.0f;
				}
			}
			else if (_masterRequirementRule == AchievementRequirement.ERequirementRule.NOT_EQUALS)
			{
				check = !(reqsCompleted == _masterRuleValue);
				if (check)
				{
					_completedScalar = 1.0f;
				}
			}
			else if (_masterRequirementRule == AchievementRequirement.ERequirementRule.GREATER_THAN)
			{
				check = reqsCompleted > _masterRuleValue;
				if (_masterRuleValue > 0.0f)
				{
					_completedScalar = Mathf.Clamp01(reqsCompleted / (_masterRuleValue + 1.0f));
				}
				else if (check)
				{
					_completedScalar = 1.0f;
				}
			}
			else if (_masterRequirementRule == AchievementRequirement.ERequirementRule.LESS_THAN)
			{
				check = reqsCompleted < _masterRuleValue;
				if (check)
				{
					_completedScalar = 1.0f;
				}
			}
			else if (_masterRequirementRule == AchievementRequirement.ERequirementRule.GREATER_THAN_OR_EQUALS)
			{
				check = reqsCompleted >= _masterRuleValue;
				if (_masterRuleValue != 0.0f)
				{
					_completedScalar = Mathf.Clamp01(reqsCompleted / _masterRuleValue);
				}
				else if (check)
				{
					_completedScalar = 1.0f;
				}
			}
			else if (_masterRequirementRule == AchievementRequirement.ERequirementRule.LESS_THAN_OR_EQUALS)
			{
				check = reqsCompleted <= _masterRuleValue;
				if (check)
				{
					_completedScalar = 1.0f;
				}
			}
			else
			{
				check = false;
			}
		}
		
		// if we ended up true
		if (check)
		{
			_valueNode.Boolean = true;
			
			// inform achievements facade that achievement state has changed
			Facades<AchievementsFacade>.Instance.NotifyObjectsOfAchievement(this, true, fromSave);
			
			// check for time stamp preference
			if (AchievementsFacade.UsesTimestamps && !fromSave)
			{
				Neuron timeStampNode = _valueNode.getChild("completedTimestamp", true);
				timeStampNode.Text = DateTime.Now.ToBinary().ToString();
			}
			
			// issue all rewards (a save already holds them)
			foreach(AchievementReward rew in _rewards)
			{
				if (!fromSave) rew.IssueReward();
			}
		}
		else
		{
			Facades<AchievementsFacade>.Instance.NotifyObjectsOfAchievement(this, false, fromSave);
		}
	}
	
	/// <summary>
	/// Gets a requirement based on key
	/// </summary>
	/// <param name="key">
	/// A <see cref="System.String"/>
	/// </param>
	public AchievementRequirement GetRequirement(string key)
	{
		foreach (AchievementRequirement req in _requirements)
		{
			if (req.RequirementNeuronReference.getName() == key)
			{
				return req;
			}
		}
		
		return null;
	}
	
	public void SetRequirements(List<AchievementRequirement> reqs)
	{
		_requirements = reqs;
		
		// give each requirement a reference to this
		foreach (AchievementRequirement req in _requirements)
		{
			req.AchievementReference = this;
		}
	}
	
	/// <summary>
	/// Creates the rewards and adds them into the list.  Called from the achievments facade once they have all been created.
	/// </summary>
	public void SetupRewards()
	{
		Neuron rewards = _definitionNode.tryGetChild("rewards");
		if (rewards != null)
		{
			List<Neuron> children = new List<Neuron>();
			rewards.getChildren(children);
			foreach (Neuron child in children)
			{
				AchievementReward reward = new AchievementReward();
				reward.SourceNeuron = child;
				
				//rule
				Neuron ruleNeuron = child.tryGetChild("rule");
				if (ruleNeuron == null)
				{
					Debug.LogWarning("No reward rule found for reward '"+child.getName()+"' in '"+_definitionNode.getName()+"' achievement. Defaulting rule to SET.");
					reward.Rule = AchievementReward.ERewardRule.SET;
				}
				else
				{
					reward.Rule = AchievementReward.StringToRule(ruleNeuron.Text);
					if (reward.Rule == AchievementReward.ERewardRule.INVALID)
					{
						Debug.LogWarning("Invalid reward rule found for reward '"+child.getName()+"' in '"+_definitionNode.getName()+"' achievement. Defaulting rule to SET.");
						reward.Rule = AchievementReward.ERewardRule.SET;
					}
				}
				//value
				reward.RewardValue = child.Text;
				//location
				Neuron locationNeuron = child.tryGetChild("location");
				if (locationNeuron == null)
				{
					Debug.LogWarning("Invalid reward '"+child.getName()+"' in '"+_definitionNode.getName()+"' achievement. No reward location was specified. Ignoring reward");
				}
				else
				{
					reward.AchievementReference = this;
					reward.Location = locationNeuron.Text;
					_rewards.Add(reward);
				}
				
			}
		}
	}
}
