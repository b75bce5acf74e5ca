/*
 * Neuron subclass that the achievements facade registers for "requirement" children. It carries a
 * back reference to its AchievementRequirement, which that class's constructor sets.
 */
using System;

using UnityEngine;

using DeepThought;

public class RequirementNode : Neuron
{
    AchievementRequirement _requirementRef;

	public RequirementNode(Neuron parent, CreationParameters parameters) : base(parent, parameters) {}

	public AchievementRequirement RequirementReference
	{
		get { return _requirementRef; }
		set { _requirementRef = value; }
	}

    /// <summary>
    /// Forwards every change to the requirement before the base handling runs, so the reference
    /// must already be set when the node first changes.
    /// </summary>
    public override bool onChange(string path)
    {
        _requirementRef.OnSelfNeuronChanged(this);
        
        return base.onChange(path);
    }

    public override void onMessage(Neuron messageItem, Neuron resultItem)
    {
        base.onMessage(messageItem, resultItem);

		string msg = messageItem.getName();
        switch(msg)
		{
			case "valueChanged":
				// The message's reference child carries the observed value. When the requirement
				// reports itself met, the node's own Boolean is set to true, so the flag is stored
				// in the currentPlayer tree and serialized with it.
				bool achievementCompleted = _requirementRef.OnNeuronChanged(messageItem.getChild("reference").getValue().getNeuron());
                if(achievementCompleted)
                {
                    Boolean = true;
                }
				break;
			default:
				break;
		}
    }
}
