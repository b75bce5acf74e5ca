/*
 * Node types (factory keys) that AchievementUI tells apart with getType().
 */
public enum EIncomingNeuronTypes
{
	achievement
}
