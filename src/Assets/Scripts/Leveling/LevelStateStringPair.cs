using UnityEngine;
using System;
using Utilities;

//making new class so we can create an array of this instead of an array of Dictionaries
[Serializable] public class LevelStateStringPair : SerializableKeyValuePair<LevelIcon.eLevelState, string>
{

}
