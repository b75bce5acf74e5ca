/*
 * Loads achievement definitions from the "Achievements" XML resource into this neuron and builds
 * the runtime achievements, requirements and lookup tables from them. The constructor registers
 * the facade and the node types for "achievement" and "requirement" children, then loads straight
 * away. Loading mirrors each definition under currentPlayer/<category>/<name>, so a player's
 * progress lives in the tree and can be serialized. Save data and friend data are merged in later
 * as XML. Completed or updated achievements are reported to registered GameObjects and neurons.
 * Most public instance methods go through the static _inst, which loading sets first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using DeepThought;

public class AchievementsFacade : Neuron
{
    /// <summary>
    /// Names the child that holds the local player's progress. getCurrentPlayerAchievementsAsString
    /// serializes this node, and MergeSaveData looks for it as an optional wrapper.
    /// </summary>
    public const string CURRENT_PLAYER_NAME = "currentPlayer";

    #region Static Functions
    /// <summary>
    /// Set at the start of LoadXMLFromResources, before any early return, so static access works
    /// even when loading stops early. Each new facade replaces the previous one.
    /// </summary>
    private static AchievementsFacade _inst;
    
    #endregion

    #region Class Members
    public AchievementsFacade(Neuron parent, CreationParameters parameters):base(parent, parameters)
    {
        Facades<AchievementsFacade>.Register(this);
        
        // The casts to AchievementNode and RequirementNode during loading rely on these
        // registrations, so they must come before LoadXMLFromResources.
        NeuronFactoryStore.add<RequirementNode>("requirement");
        NeuronFactoryStore.add<AchievementNode>("achievement");

        LoadXMLFromResources();
    }

    bool _usesTimestamps = false;
    bool _initComplete = false;

    /// <summary>
    /// True only after LoadXMLFromResources has run to its end. A missing asset or a missing
    /// achievementDefinitions node leaves it false.
    /// </summary>
    public static bool IsInitialised { get { return (_inst != null && _inst._initComplete); } }

    public static bool UsesTimestamps
    {
        get { return _inst._usesTimestamps; }
    }
	
	Neuron _definitionRoot;
    /// <summary>
    /// The children of achievementDefinitions, one per definition.
    /// </summary>
    List<Neuron> _achiDefinitions = new List<Neuron>();
    
    /// <summary>
    /// Holds one Achievement per definition and category, in load order. Only achievements with at
    /// least one valid requirement are added.
    /// </summary>
    List<Achievement> _allAchievements = new List<Achievement>();

    /// <summary>
    /// Keyed as "Category.Key". A definition listed in two categories appears under two keys.
    /// </summary>
    Dictionary<string, Achievement> _allAchievementsLookup = new Dictionary<string, Achievement>();

    Dictionary<string, List<Achievement>> _tagLookup = new Dictionary<string, List<Achievement>>();
    Dictionary<string, List<Achievement>> _categoryLookup = new Dictionary<string, List<Achievement>>();

    Neuron _currentUser;

    /// <summary>
    /// GameObject listeners. Destroyed ones are purged each time a notification is sent.
    /// </summary>
    List<GameObject> _notificationObjects = new List<GameObject>();
    /// <summary>
    /// Neuron listeners, notified with an XML message rather than through SendMessage.
    /// </summary>
    List<Neuron> _notificationNeurons = new List<Neuron>();

    #endregion


    #region Neuron Things
    public Dictionary<string, Achievement> AchievementLookup
    {
        get { return _allAchievementsLookup; }
    }

    public Dictionary<string, List<Achievement>> AchievementTagLookup
    {
        get { return _tagLookup; }
    }

    public Dictionary<string, List<Achievement>> AchievementCategoryLookup
    {
        get { return _categoryLookup; }
    }
    #endregion


    #region Fetching Stuff
	/// <summary>
	/// Keys take the form "Category.Key", for example "combat.firstBlood". An unknown key logs a
	/// warning and returns null.
	/// </summary>
	public Achievement GetAchievementByKey(string key)
	{
        if (!_inst.AchievementLookup.ContainsKey(key))
        {
            Debug.LogWarning("Achievement Key: " + key + " not found");
            return null;
        }

		return _inst.AchievementLookup[key];
	}

    /// <summary>
    /// Returns the stored list itself, so changes made by the caller also change the lookup. An
    /// unknown tag gives a new empty list that is not stored.
    /// </summary>
    public List<Achievement> GetAchievementsByTag(string tag)
    {
        if (!_inst.AchievementTagLookup.ContainsKey(tag))
        {
            Debug.LogWarning("No achievements with tag '" + tag + "' were found");
            return new List<Achievement>();
        }

        return _inst.AchievementTagLookup[tag];
    }

    /// <summary>
    /// Behaves like the tag lookup: it returns the stored list, or a fresh empty list for an
    /// unknown category.
    /// </summary>
    public List<Achievement> GetAchievementsByCategory(string categoryName)
    {
        if (!_inst.AchievementCategoryLookup.ContainsKey(categoryName))
        {
            Debug.LogWarning("No achievement category '" + categoryName + "' was found");
            return new List<Achievement>();
        }

        return _inst.AchievementCategoryLookup[categoryName];
    }

    public static AchievementsFacade GetInstance()
    {
        return _inst;
    }
    #endregion

    #region Saving & Merging
    /// <summary>
    /// Friend data goes under friends/&lt;name&gt;, kept apart from currentPlayer. Repeated calls
    /// with the same name merge into the same node.
    /// </summary>
    public void AddFriendAchievements(string xmlString, string newPlayerName)
    {
        _inst.MergeFriendAchievements(xmlString, newPlayerName);
    }

    public void AddSaveData(string xmlString, bool overwrite = false)
    {
        _inst.MergeSaveData(xmlString, overwrite);
    }

    /// <summary>
    /// Serializes the whole currentPlayer subtree, including achievement flags, requirement flags
    /// and any timestamps.
    /// </summary>
    public string getCurrentPlayerAchievementsAsString()
    {
        return _currentUser.serialize();
    }
    #endregion

    #region Notifications
    /// <summary>
    /// A null listener is ignored instead of being stored.
    /// </summary>
    public void RegisterNotificationObject(GameObject notificationObject)
    {
        if (notificationObject == null) { return; }
        _inst.AddNotificationObject(notificationObject);
    }

    public void RegisterNotificationObject(Neuron notificationObject)
    {
        if (notificationObject == null) { return; }
        _inst.AddNotificationObject(notificationObject);
    }

    public string Create { get { return getText("create"); } }

    /// <summary>
    /// Picks one of four events from the two flags: completed chooses Complete over Update, and
    /// fromSaveData adds the FromSave suffix. For example, a completion restored from save sends
    /// OnAchievementCompleteFromSave. GameObjects receive the event through SendMessage, which
    /// skips receivers that lack the method. Neurons receive an XML message whose achievementName
    /// child holds "Category.Key".
    /// </summary>
    public void NotifyObjectsOfAchievement(Achievement achievement, bool completed, bool fromSaveData)
    {
        // Unity's overloaded equality makes destroyed GameObjects compare equal to null, so this
        // removes them before any message is sent.
        _notificationObjects.RemoveAll(item => item == null);

        foreach (GameObject obj in _notificationObjects)
        {
            if (obj != null)
            {
                if (completed)
                {
                    if (fromSaveData)
                    {
                        obj.SendMessage("OnAchievementCompleteFromSave", achievement, SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        obj.SendMessage("OnAchievementComplete", achievement, SendMessageOptions.DontRequireReceiver);
                    }
                }
                else
                {
                    if (fromSaveData)
                    {
                        obj.SendMessage("OnAchievementUpdateFromSave", achievement, SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        obj.SendMessage("OnAchievementUpdate", achievement, SendMessageOptions.DontRequireReceiver);
                    }
                }

            }
        }
		
		// Neuron listeners are removed only when the list entry itself is null.
		_notificationNeurons.RemoveAll( item => item == null);
		
		foreach(Neuron achievementListener in _notificationNeurons)
		{
			if(achievementListener != null)
			{
				if(completed)
				{
					if(fromSaveData)
					{
						achievementListener.message("<Neuron name=\"onAchievementCompleteFromSave\" propagate=\"down\">"+
														"<Neuron name=\"achievementName\" value=\"" + achievement.Category +"."+achievement.Key+"\"/>"+
													"</Neuron>");
					}
					else
					{
						achievementListener.message("<Neuron name=\"onAchievementComplete\" propagate=\"down\">"+
														"<Neuron name=\"achievementName\" value=\"" + achievement.Category +"."+achievement.Key+"\"/>"+
													"</Neuron>");
					}
				}
				else
				{
					if(fromSaveData)
					{
						achievementListener.message("<Neuron name=\"onAchievementUpdateFromSave\" propagate=\"down\">"+
														"<Neuron name=\"achievementName\" value=\"" + achievement.Category +"."+achievement.Key+"\"/>"+
													"</Neuron>");
					}
					else
					{
						achievementListener.message("<Neuron name=\"onAchievementUpdate\" propagate=\"down\">"+
														"<Neuron name=\"achievementName\" value=\"" + achievement.Category +"."+achievement.Key+"\"/>"+
													"</Neuron>");
					}
				}
			}
		}
    }

    public List<GameObject> GetNotificationObjects()
    {
        return _notificationObjects;
    }
    #endregion

    #region Neuron Message
    public override void onMessage(Neuron messageItem, Neuron resultItem)
    {
        base.onMessage(messageItem, resultItem);

		string msg = messageItem.getName();
        switch(msg)
		{
			case INITIALISE_STRING:
				if(Create == "init")
				{
					
				}
				break;
			default:
				break;
		}
    }
    #endregion

    #region Private Functions
    private void LoadXMLFromResources()
    {
        // Set first so that the instance accessors and UsesTimestamps work even if loading stops
        // below.
        _inst = this;
        TextAsset textAsset = Resources.Load("Achievements", typeof(TextAsset)) as TextAsset;

        if (textAsset == null)
        {
            Debug.LogWarning("AchievementsFacade: Could not find Achievements XML asset.");
            return;
        }

        // The resource XML is merged into this facade, so achievementSettings and
        // achievementDefinitions become its direct children.
        merge(textAsset.text);


        //Step 0: Load settings
        Neuron _settingsRoot = tryGetChild("achievementSettings");

        if (_settingsRoot != null)
        {
            Neuron timestampsNeuron = _settingsRoot.tryGetChild("doUseTimeStamps");
            if (timestampsNeuron != null)
            {                
                // Read before any achievement is built, because it decides whether
                // completedTimestamp children are created.
                _usesTimestamps = timestampsNeuron.Boolean;
            }
        }


        //Step 1: Fetch achievement definitions
        _definitionRoot = tryGetChild("achievementDefinitions");

        if (_definitionRoot == null)
        {
            Debug.LogWarning("Could not find achievementDefinitions in Achievements XML, running without Achievements");
            return;
        }

        _definitionRoot.getChildren(_achiDefinitions);
        // currentPlayer is created only once definitions have been found.
        _currentUser = addChild(CURRENT_PLAYER_NAME);


        //Step 2: For each achievement definition create a node on the current user AND create an Achievement
        foreach (Neuron neu in _achiDefinitions)
        {
            Neuron tagsNeuron = neu.tryGetChild("tags");
            List<Neuron> tags = new List<Neuron>();

            if (tagsNeuron != null)
            {
                tagsNeuron.getChildren(tags);
            }

            Neuron categoriesNeuron = neu.tryGetChild("categories");

            //Setup the category nodes for everyone
            if (categoriesNeuron != null)
            {
                List<Neuron> categories = new List<Neuron>();
                categoriesNeuron.getChildren(categories);

                // A separate Achievement is built for each category of a definition. A definition
                // listed in categories "a" and "b" therefore yields two independent achievements,
                // each with its own progress.
                foreach (Neuron cat in categories)
                {
                    //Create the achievement object to use as a template
                    Achievement newAchievement = new Achievement(neu);

                    //Create the corresponding node on the current user
                    Neuron categoryNode = _currentUser.tryGetChild(cat.getName());
                    // The category node is shared by every achievement in that category. The
                    // achievement node added under it is named after the definition and starts as
                    // "false". It is created before the requirements are checked, so a definition
                    // skipped below still leaves its node here.
                    if (categoryNode == null)
                    {
                        categoryNode = _currentUser.addChild(cat.getName());
                    }
                   
					//Create an achievement node
					//This corresponds to the achievement definition for our current player
					Neuron achievementNode = categoryNode.addChild("achievement", neu.getName(), "false");
					
					newAchievement.ValueNode = achievementNode;

					//Pass a reference of our AchievementObject to our node
					//This allows us to save/load the state of achievements
                    ((AchievementNode)achievementNode).AchievementReference = newAchievement;

                    if (_usesTimestamps)
                    {
                        // Starts at "0", which DateTime.FromBinary reads as DateTime.MinValue.
                        newAchievement.ValueNode.addChild("completedTimestamp", "0");
                    }

                    newAchievement.Category = cat.getName();

                    Neuron requirementsNode = neu.tryGetChild("requirements");

                    if (requirementsNode == null)
                    {
                        Debug.LogWarning("Achievement " + neu.getName() + " has no requirements! Skipping Achievement");
                        continue;
                    }

                    Neuron masterRuleNeuron = requirementsNode.tryGetChild("rule");
                    
                    if (masterRuleNeuron == null)
                    {
                        // Without a rule child the master rule is DEFAULT and MasterRuleValue is
                        // not set. With a rule child, the value is taken from the requirements
                        // node's own number.
                        newAchievement.MasterRequirementRule = AchievementRequirement.ERequirementRule.DEFAULT;
                    }
                    else
                    {
                        newAchievement.MasterRequirementRule = AchievementRequirement.StringToRule(masterRuleNeuron.Text);

                        if (newAchievement.MasterRequirementRule == AchievementRequirement.ERequirementRule.INVALID)
                        {
                            Debug.LogWarning("Invalid Achievement master rule: '" + masterRuleNeuron.Text + "' for Achievement: " + neu.getName() + " using default master rule.");
                            newAchievement.MasterRequirementRule = AchievementRequirement.ERequirementRule.DEFAULT;
                        }

                        newAchievement.MasterRuleValue = requirementsNode.Number;
                    }

                    //Collate requirements
                    List<Neuron> requirements = new List<Neuron>();
                    // This list includes the master rule child. A requirements node that holds
                    // only a rule therefore passes the count check below and is caught later by
                    // the check for valid requirements.
                    requirementsNode.getChildren(requirements);

                    //Log the error, we don't want no stinking empty Requirements node!
                    if (requirements.Count == 0)
                    {
                        Debug.LogWarning("Achievement " + neu.getName() + " has no requirements! Skipping Achievement");
                        continue;
                    }

                    //Create requirement objects for each requirement
                    List<AchievementRequirement> achiReqs = new List<AchievementRequirement>();
					
                    foreach (Neuron req in requirements)
                    {
                        //Skip our achievement rule
                        if (req.getName() == "rule") { continue; }

                        Neuron location = req.tryGetChild("location");
                        Neuron relation = req.tryGetChild("rule");
                        // In the check that follows, && binds tighter than ||. A requirement is
                        // skipped when it lacks a location and its rule is not IGNORE, when it has
                        // no rule, or when its value text is null. An IGNORE requirement may
                        // therefore omit its location, while every other rule needs one.
                        string value = req.Text;

                        //Location may not exist in all instances
                        //Requirements with the IGNORE rule don't need one
                        if (location == null && relation != null && AchievementRequirement.StringToRule(relation.Text) != AchievementRequirement.ERequirementRule.IGNORE || relation == null || value == null)
                        {
                            string missingProperties = string.Empty;
                            if (location == null) { missingProperties += " location"; }
                            if (relation == null) { missingProperties += " rule"; }
                            if (value == null) { missingProperties += " value"; }
                            Debug.LogWarning("Invalid Requirement in " + neu.getName() + " achievement. Missing Attributes{" + missingProperties + " }. Skipping Requirement");
                            continue;

                        }

						// The node is created, and linked by the constructor below, before the
						// rule is validated, so a requirement with an INVALID rule still leaves
						// its node in the tree.
						RequirementNode newReqNeuron = (RequirementNode)achievementNode.addChild("requirement", req.getName(), "false");
						
                        AchievementRequirement newReq = new AchievementRequirement(newReqNeuron);
                        if (location != null)
                        {
                            // Location, Rule and RuleValue are filled in before the list reaches
                            // SetRequirements, because resolving the location reads them.
                            newReq.Location = location.Text;
                        }
                        newReq.Rule = AchievementRequirement.StringToRule(relation.Text);
                        newReq.RuleValue = value;
                        
						if(newReq.Rule == AchievementRequirement.ERequirementRule.INVALID)
						{
							Debug.LogWarning("Invalid Rule in Requirement for " + neu.getName() + " achievement. Unknown rule: " + relation.Text + ". Skipping Requirement");
							continue;
						}
						
                        achiReqs.Add(newReq);
                    }

                    //If we have 0 valid requirements, we won't be able to succesfully award achievements. Log error and skip creating the achievement
                    if (achiReqs.Count == 0)
                    {
                        Debug.LogWarning("Achievement " + neu.getName() + " has no requirements! Skipping Achievement");
                        continue;
                    }

                    newAchievement.SetRequirements(achiReqs);

                    //Fill out tags
                    foreach (Neuron tag in tags)
                    {
                        newAchievement.Tags.Add(tag.getName());
                    }

                    _allAchievements.Add(newAchievement);
                }

                // Skips the warning below, which is reached only when the definition has no
                // categories child.
                continue;
            }
            
            Debug.LogWarning("You must specify at least one category for an achievement. No category found for: " + neu.getName() + " skipping achievement.");
        }

        // A second pass over the built achievements sets up rewards and fills the three lookups. A
        // repeated "Category.Key" overwrites the earlier entry in the key lookup, while both
        // entries stay in the category and tag lists.
        foreach (Achievement ach in _allAchievements)
        {
            ach.SetupRewards();

            _allAchievementsLookup[ach.Category +"."+ ach.Key] = ach;

            //Fill in Category Dictionary
            if (!_categoryLookup.ContainsKey(ach.Category))
            {
                _categoryLookup[ach.Category] = new List<Achievement>();
            }

            _categoryLookup[ach.Category].Add(ach);

            //Fill in Tags Dictionary
            foreach (string tag in ach.Tags)
            {
                if (!_tagLookup.ContainsKey(tag))
                {
                    _tagLookup[tag] = new List<Achievement>();
                }

                _tagLookup[tag].Add(ach);
            }
        }

        _initComplete = true;
	}
	
	/// <summary>
	/// Merges save XML into a temporary changeLog child, then applies it. The categories sit either
	/// directly under the container or under its currentPlayer child; each holds achievement nodes
	/// whose Boolean marks completion and whose children are requirement nodes. Only changes from
	/// false to true are applied, so a merge never clears existing progress. When timestamps are
	/// on, saved timestamps are copied, and the current time is used when the save has none.
	/// </summary>
	private void MergeSaveData(string xmlString, bool overwrite)
	{
		//Create a dummy save data container
		Neuron saveDataContainer = addChild("changeLog");
		
		saveDataContainer.merge(xmlString);
		
		if(saveDataContainer.tryGetChild(CURRENT_PLAYER_NAME) != null)
		{
			saveDataContainer = saveDataContainer.tryGetNeuron(CURRENT_PLAYER_NAME);
		}
		
		if(saveDataContainer == null) { return; }
		
		
		List<Neuron> _categoryNodes = new List<Neuron>();
		List<Neuron> _achievementNodes = new List<Neuron>();
		List<Neuron> _requirementNodes = new List<Neuron>();
		
		saveDataContainer.getChildren(_categoryNodes);
		
		foreach(Neuron category in _categoryNodes)
		{
			_achievementNodes.Clear();

			category.getChildren(_achievementNodes);
			
			foreach(Neuron achievement in _achievementNodes)
			{
				// An achievement that is in the save but not among the loaded definitions is
				// skipped with a warning.
				Achievement achievementRef = GetAchievementByKey(category.getName() + "." + achievement.getName());
				
				if(achievementRef == null)
				{
					Debug.LogWarning("Achievement Facade: No such achievement found: [" + achievement.getName() + "] in category [" + category.getName() + "] when trying to merge save data.");
					continue;
				}
				
				//Update this achievement if the save data marks it as completed and it isn't completed yet
				if(!achievementRef.HasCompleted && achievement.Boolean)
				{
                    // The flag is written to the achievement's own node, the same node that
                    // getCurrentPlayerAchievementsAsString serializes.
                    achievementRef.ValueNode.Boolean = achievement.Boolean;
					
					if(UsesTimestamps)
					{
						Neuron achievementTimestamp = achievement.tryGetChild("completedTimestamp");
						string timestampValue;
						
						if(achievementTimestamp != null)
						{
							timestampValue = achievementTimestamp.Text;
						}
						else
						{
							timestampValue = DateTime.Now.ToBinary().ToString();
						}

                        achievementRef.ValueNode.getChild("completedTimestamp", true).Text = timestampValue;
					}
				}
				
				_requirementNodes.Clear();
				achievement.getChildren(_requirementNodes);
				
				// All requirement flags of this achievement are applied before the single
				// re-evaluation below, so that evaluation sees the merged state.
				foreach(Neuron requirementNode in _requirementNodes)
				{
					// completedTimestamp sits alongside the requirement nodes but is not a
					// requirement.
					if(requirementNode.getName() == "completedTimestamp") { continue; }
					
					AchievementRequirement requirement = achievementRef.GetRequirement(requirementNode.getName());
					
					if(requirement == null)
					{
						Debug.LogWarning("Achievement Facade: Unknown requirement '"+requirementNode.getName()+" in achievement: " + achievementRef.Key + ", could not load this requirement from save data.");
						continue;
					}
					
					if(!requirement.HasCompleted && requirementNode.Boolean)
					{
                        // The requirement is updated through its node. Its own met flag is set
                        // only by OnSelfNeuronChanged and OnNeuronChanged, and
                        // RequirementNode.onChange is what calls OnSelfNeuronChanged.
                        requirement.RequirementNeuronReference.Boolean = requirementNode.Boolean;

						if(UsesTimestamps)
						{
							Neuron reqTimestamp = requirementNode.tryGetChild("completedTimestamp");
							string timestampValue;
							
							if(reqTimestamp != null)
							{
								timestampValue = reqTimestamp.Text;
							}
							else
							{
								timestampValue = DateTime.Now.ToBinary().ToString();
							}
							
                            requirement.RequirementNeuronReference.getChild("completedTimestamp", true).Text = timestampValue;
						}
					}
				}
				
				//Update the achievement to see whether our new requirements have satisfied the state
				achievementRef.ReEvaluateRequirements(true);
			}
		}

		// Removes the temporary container once every saved entry has been applied.
		getChild("changeLog").kill();
		Debug.Log("Merged Achievement Save Data");
	}
	
    private void MergeFriendAchievements(string xmlString, string newPlayerName)
    {
        Neuron friendsNeuron = tryGetChild("friends");

        if (friendsNeuron == null)
        {
            friendsNeuron = addChild("friends");
        }

        Neuron friendNode = friendsNeuron.tryGetChild(newPlayerName);

        if (friendNode == null)
        {
            friendNode = friendsNeuron.addChild(newPlayerName);
        }

        friendNode.merge(xmlString);
    }

    private void AddNotificationObject(Neuron notificationObject)
    {
        _notificationNeurons.Add(notificationObject);
    }

    private void AddNotificationObject(GameObject notificationObject)
    {
        _notificationObjects.Add(notificationObject);
    }
    #endregion
}
