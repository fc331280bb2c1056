// The maker's small pieces brought into the build: extension helpers, Subject and its observers, editable dictionaries.
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using TelraTia.JsonUtilities;
using UnityEngine;
using Xunit;

public class BuildTests : World
{
    class Recorder : IObserver
    {
        public readonly List<object> Notes = new List<object>();
        public readonly List<ISubject> From = new List<ISubject>();
        public void OnNotify(ISubject subject, object args) { From.Add(subject); Notes.Add(args); }
    }

    [Fact]
    public void Extensions_LayerAndScaleHelpers_WalkTheHierarchy()
    {
        GameObject root = new GameObject("root");
        GameObject child = new GameObject("child");
        GameObject leaf = new GameObject("leaf");
        child.transform.SetParent(root.transform);
        leaf.transform.SetParent(child.transform);
        root.ChangeLayersRecursively("UI");
        Assert.Equal(LayerMask.NameToLayer("UI"), leaf.layer);
        Assert.NotEqual(0, leaf.layer);

        root.transform.localScale = new Vector3(2f, 4f, 1f);
        leaf.transform.SetLossyScale(new Vector3(1f, 1f, 1f));
        Assert.Equal(new Vector3(0.5f, 0.25f, 1f), leaf.transform.localScale);
        Assert.Equal(Vector3.one, leaf.transform.lossyScale);
    }

    [Fact]
    public void Extensions_ListAndAssetNameRules()
    {
        // A saved list of item names comes back from JSON as an ArrayList (CreativityLabContext reads it so).
        ArrayList decoded = (ArrayList)((Hashtable)BudgeJson.jsonDecode("{\"items\":[\"VANILLA\",\"CHOCOLATE\"]}"))["items"];
        Assert.Equal(new List<string> { "VANILLA", "CHOCOLATE" }, decoded.ToList<string>());

        Assert.Equal("VanillaIceCream", "VANILLA_ICE_CREAM".EnumToAssetName());
        Assert.Equal("Umbrellas2", "UMBRELLAS_2".EnumToAssetName());
        Assert.Equal("VANILLA_ICE_CREAM", "VanillaIceCream".AssetNameToEnum());
        Assert.Equal("UMBRELLAS_2", "Umbrellas2".AssetNameToEnum());
        Assert.Equal("STRAWBERRY", "STRAWBERRY".AssetNameToEnum());
        Assert.Equal("Strawberry", eCharacterId.STRAWBERRY.EnumToAssetName());
        Assert.Same(eCharacterId.RASPBERRY, eCharacterId.SafeCast("Raspberry"));
    }

    [Fact]
    public void Subject_NotifiesItsObservers_FromAnAnimationEventAndATruckSignTap()
    {
        // An animation clip's event calls AnimationEventTrigger.OnAnimationEvent by name; the trigger notifies its id.
        GameObject animated = new GameObject("Animated");
        AnimationEventTrigger trigger = animated.AddComponent<AnimationEventTrigger>();
        trigger.ID = 7;
        Recorder observer = new Recorder();
        trigger.RegisterObserver(observer);
        trigger.RegisterObserver(observer);                  // registered once only
        AnimationClip clip = new AnimationClip { name = "Wave", length = 0.2f, legacy = true };
        clip.AddEvent(new AnimationEvent { functionName = AnimationEventTrigger.ANIMATION_EVENT_FUNCTION_NAME, time = 0.1f });
        Animation animation = animated.AddComponent<Animation>();
        animation.AddClip(clip, "Wave");
        animation.Play("Wave");
        Frames(10);
        Assert.Equal(new object[] { 7 }, observer.Notes);
        Assert.Same(trigger, observer.From[0]);

        trigger.UnregisterObserver(observer);
        trigger.OnAnimationEvent();
        Assert.Single(observer.Notes);

        // A TruckSign notifies itself when its button is tapped.
        GameObject sign = new GameObject("TruckSign");
        sign.SetActive(false);
        GameObject buttonObject = new GameObject("Button");
        buttonObject.transform.SetParent(sign.transform, false);
        buttonObject.AddComponent<BoxCollider2D>().size = new Vector2(100f, 100f);
        buttonObject.AddComponent<UIButton>();
        TruckSign truckSign = sign.AddComponent<TruckSign>();
        sign.SetActive(true);
        truckSign.RegisterObserver(observer);
        Frames(1);
        Vector2 screen = CameraManager.Instance.MainCamera.WorldToScreenPoint(Vector3.zero);
        Input.SetTouches(new Touch(0, screen, TouchPhase.Began)); Frames(1);
        Input.SetTouches(new Touch(0, screen, TouchPhase.Ended)); Frames(1);
        Assert.Same(truckSign, observer.Notes[observer.Notes.Count - 1]);
    }

    [Fact]
    public void EditableSerializableDictionary_RoundTripsItsPairs_ThroughInstantiateAndJson()
    {
        // A truck manager as the sub map scene holds it: its dictionary points at truck objects under it.
        GameObject managerObject = new GameObject("TruckManager");
        managerObject.SetActive(false);
        TruckManager manager = managerObject.AddComponent<TruckManager>();
        TruckTypeTruckPairDictionary trucks = new TruckTypeTruckPairDictionary();
        foreach (SubMapTruck.eTruckType type in new[] { SubMapTruck.eTruckType.BASE, SubMapTruck.eTruckType.UPGRADED })
        {
            GameObject truck = new GameObject(type.ToString());
            truck.transform.SetParent(managerObject.transform);
            trucks.Add(type, truck.AddComponent<SubMapTruck>());
        }
        Set(manager, "m_Trucks", trucks);

        TruckManager copy = Object.Instantiate(manager);
        Assert.Equal(2, copy.Trucks.Count);
        Assert.NotSame(manager.Trucks[SubMapTruck.eTruckType.UPGRADED], copy.Trucks[SubMapTruck.eTruckType.UPGRADED]);
        Assert.Same(copy.transform, copy.Trucks[SubMapTruck.eTruckType.UPGRADED].transform.parent);
        Assert.Equal("UPGRADED", copy.Trucks[SubMapTruck.eTruckType.UPGRADED].name.Replace("(Clone)", ""));

        // String pairs (CustomSerializableDictionary) keep duplicates under an indexed key after a JSON round trip.
        CustomSerializableDictionary.StringStringDictionary strings = new CustomSerializableDictionary.StringStringDictionary();
        strings.Add("hello", "bonjour");
        strings.Add("bye", "salut");
        string json = JsonUtility.ToJson(strings);
        var loaded = JsonUtility.FromJson<CustomSerializableDictionary.StringStringDictionary>(json.Replace("\"bye\"", "\"hello\""));
        Assert.Equal("bonjour", loaded["hello"]);
        Assert.Equal("salut", loaded["hello1"]);
    }
}
