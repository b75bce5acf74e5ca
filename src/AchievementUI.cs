/*
 * Builds and refreshes an on-screen list of achievements inside its parent dock, driven by
 * messages it receives. On the initialise message it takes its parent as the dock and registers
 * itself with the achievements facade for notifications. It then loads one copy of the loader
 * template per achievement, naming each row after the achievement key and stacking the rows
 * vertically. Completion and update messages look up the achievement named by the message's
 * "achievementName" child and find the dock row with that key. They then rewrite the row's
 * progress text. Initialise must run before either of those messages, because both read the dock
 * field it sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DeepThought;

public class AchievementUI : Neuron
{
    private GUIScreenDock _dock;
    private GUILoader _template;

    public AchievementUI(Neuron parent, CreationParameters parameters) :  base(parent, parameters)
    {

    }

    public override void onMessage(Neuron messageItem, Neuron resultItem)
    {
        base.onMessage(messageItem, resultItem);

        switch(messageItem.getName())
        {
            // A completion restored from a save is displayed the same way as one earned live.
            case "onAchievementCompleteFromSave":
            case "onAchievementComplete":
                OnAchievementComplete(messageItem);
                break;
            case "onAchievementUpdate":
                OnAchievementUpdate(messageItem);
                break;
            case INITIALISE_STRING:
                Initialise();
                break;
            default:
                break;
        }
    }

    private void OnAchievementComplete(Neuron messageItem)
    {
        String achiName = messageItem.getChild("achievementName").Text;
        Achievement achi = AchievementsFacade.GetInstance().GetAchievementByKey(achiName);
        if (achi == null)
            return;

        Neuron achiUI = _dock.getChild(achi.Key);

        // Only completion swaps in the unlocked icon; updates change just the percentage.
        achiUI.getChild("CompletedIcon").getChild("image").Text = "AchievementUI/achiunlocked";

        // Progress is scaled by 100 and rounded to a whole number, so 0.456 becomes 46 and is
        // shown as "46%".
        float achiProgress = Mathf.Round(achi.Progress * 100);

        achiUI.getChild("AchievementProgress").getChild("textid").Text = achiProgress + "%";
        if (achi.HasTag("showSubRequirements"))
            refreshSubRequirement(achiUI, achi);
    }

    private void OnAchievementUpdate(Neuron messageItem)
    {
        String achiName = messageItem.getChild("achievementName").Text;
        Achievement achi = AchievementsFacade.GetInstance().GetAchievementByKey(achiName);
        if (achi == null)
            return;

        Neuron achiUI = _dock.getChild(achi.Key);
        float achiProgress = Mathf.Round(achi.Progress * 100);

        achiUI.getChild("AchievementProgress").getChild("textid").Text = achiProgress + "%";
        if (achi.HasTag("showSubRequirements"))
            refreshSubRequirement(achiUI, achi);
    }

    /// <summary>
    /// Ticks the label of each completed requirement that points at an achievement node, changing
    /// "key[ ]" to "key[X]". Labels are never set back to unticked here.
    /// </summary>
    private void refreshSubRequirement(Neuron guiObj, Achievement achi)
    {
        foreach(AchievementRequirement x in achi.Requirements)
        {
            if(x.HasCompleted)
            {
                // Each requirement location is resolved through the root of the neuron tree, and
                // only achievement-type nodes have a label.
                Neuron child = getRoot().getNeuron(x.Location);
                if (child.getType() == EIncomingNeuronTypes.achievement.ToString())
                {
                    AchievementNode achNode = (AchievementNode)child;
                    String subAchiKey = achNode.AchievementReference.Key;
                    guiObj.getChild(subAchiKey).getChild("textid").Text = subAchiKey + "[X]";
                }
                
            }
        }
    }

    private void Initialise()
    {
        // The dock is this neuron's parent, and the template is a child of the dock named
        // "AchievementLoader".
        _dock = getParent() as GUIScreenDock;
        _template = _dock.getChild("AchievementLoader") as GUILoader;

        Debug.Log("Initialising " + _dock.getName());

        AchievementsFacade.GetInstance().RegisterNotificationObject(this);
        // The lookup's values are copied into a list so that rows can be indexed. The row order
        // follows the enumeration order of the lookup.
        List<Achievement> achievements = new List<Achievement>(AchievementsFacade.GetInstance().AchievementLookup.Values);

        if (achievements == null)
            return;

        for(int i = 0; i < achievements.Count; i++)
        {
            // The row just loaded is reached through the template's Root straight after loading,
            // so these two calls must stay in this order.
            _template.LoadUnder(_dock);

            GUIObject achiUI = _template.Root as GUIObject;
            achiUI.setName(achievements[i].Key);
            achiUI.getChild("AchievementName").getChild("textid").Text = achievements[i].Key;

            // Rows are spaced by their height plus 2, so with a height of 40, rows 0, 1 and 2 sit
            // at yoffset 0, 42 and 84.
            achiUI.getChild("bounds").getChild("yoffset").Number = i * (achiUI.getChild("bounds").getChild("height").Number + 2);

            if (achievements[i].HasTag("showSubRequirements"))
            {
                // Markup for an inactive "Subs" container that will hold one label per
                // sub-achievement, closed after the loop.
                String subAchis = "<uiobj name=\"Subs\" zdepth=\"5.0\" active=\"false\">" +
                     "<anchor name=\"anchor\" left=\"true\" top=\"true\" right=\"false\" bottom=\"false\" anchorModeH=\"center\" anchorModeV=\"center\"/>" +
                     "<rect name=\"bounds\" xoffset=\"0\" yoffset=\"10\" width=\"502\" height=\"32\"/>";

                float width = 0f;
                
                foreach (AchievementRequirement x in achievements[i].Requirements)
                {
                    Neuron child = getRoot().getNeuron(x.Location);
                    if(child.getType() == EIncomingNeuronTypes.achievement.ToString())
                    {
                        AchievementNode achNode = (AchievementNode)child;
                        String subAchiKey = achNode.AchievementReference.Key;
                        
                        // Each label starts unticked as "key[ ]", with its x offset advancing by
                        // 200, giving offsets of 10, 210, 410 and so on.
                        subAchis += "<uiobj name=\"" + subAchiKey + "\" zdepth=\"5.0\" textid=\"" + subAchiKey  + "[ ]\" textfont=\"bebasNeue_24\" textalign=\"left\" textanchor=\"top\" textscale=\"1\">" +
                        "<anchor name=\"anchor\" left=\"true\" top=\"true\" right=\"false\" bottom=\"false\" anchorModeH=\"center\" anchorModeV=\"center\"/>" +
                        "<rect name=\"bounds\" xoffset=\"" + (10f + width) +"\" yoffset=\"30\" width=\"502\" height=\"32\"/>" +
                        "</uiobj>";
                        width += 200;
                    }
                }
                subAchis +="</uiobj>";
                // The finished markup is merged into the row object.
                achiUI.merge(subAchis);
            }
        }
    }
}
