/*
 * Asset describing a two-character dialogue: the puppets on the left and right, and an ordered
 * list of lines that each pair a voiceover with a pose id for each side. All fields are set in the
 * editor and exposed through getters only.
 */
using UnityEngine;
using System.Collections.Generic;
using TelraTia.Voiceovers.VoiceoverResources;


[CreateAssetMenu(fileName = "DialogueObject", menuName = "ScriptableObjects/IceCreamIsland/DialogueObject", order = 0)]
public class DialogueObject : ScriptableObject
{
	[System.Serializable]
	public class DialogueInfo
	{
		public Voiceover Vo;
		public string LeftPoseId;
		public string RightPoseId;

	}

	[SerializeField]
	private DialoguePuppet m_LeftCharacter;
	public DialoguePuppet LeftCharacter
	{
		get {return m_LeftCharacter;}
	}

	[SerializeField]
	private DialoguePuppet m_RightCharacter;
	public DialoguePuppet RightCharacter
	{
		get {return m_RightCharacter;}
	}

	[SerializeField]
	private List<DialogueInfo> m_DialogueInfos;
	public List<DialogueInfo> DialogueInfos
	{
		get {return m_DialogueInfos;}
	}



}
