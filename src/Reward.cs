/*
 * Collects gold and artifacts for one reward. GetArtifacts returns the live list, so changes a
 * caller makes to it change the reward itself.
 */
using System.Collections.Generic;

public class Reward
{
	private int _gold;
	private List<Artifact> _artifacts = new List<Artifact>();

	public void AddGold (int value)
	{
		_gold += value;
	}

	public void AddArtifact (Artifact artifact)
	{
		_artifacts.Add (artifact);
	}

	public int GetGold ()
	{
		return _gold;
	}

	public List<Artifact> GetArtifacts ()
	{
		return _artifacts;
	}
}
