using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pack catalogue: which packs exist, which are free and which items each one holds.
/// Read from Resources/Data/PackDefinition.json.
/// </summary>
public class PackDefinition
{
	#region Nested types

	/// <summary>
	/// A pack of the catalogue.
	/// </summary>
	public class Pack
	{
		private readonly PackDefinitionData m_Data;

		public Pack( PackDefinitionData data )
		{
			m_Data = data;
		}

		/// <summary>The pack name (and store product name).</summary>
		public string Name
		{
			get { return m_Data.Name; }
		}

		/// <summary>Whether the pack is free.</summary>
		public bool IsFree
		{
			get { return m_Data.IsFree; }
		}

		/// <summary>The items of the pack.</summary>
		public IList<string> Items
		{
			get { return m_Data.Items.AsReadOnly(); }
		}

		/// <summary>The packs that buying this one unlocks too.</summary>
		public IList<string> Unlocks
		{
			get { return m_Data.Unlocks.AsReadOnly(); }
		}

		/// <summary>The catalogue entry.</summary>
		public PackDefinitionData Data
		{
			get { return m_Data; }
		}
	}

	[Serializable]
	private class Catalogue
	{
		public List<PackDefinitionData> Packs = new List<PackDefinitionData>();
	}

	#endregion

	#region Constants

	/// <summary>
	/// Resources path of the catalogue.
	/// </summary>
	public const string CATALOGUE_PATH = "Data/PackDefinition";

	#endregion

	#region Singleton

	private static PackDefinition m_Instance;

	public static PackDefinition Instance
	{
		get
		{
			if ( m_Instance == null )
			{
				m_Instance = new PackDefinition();
			}
			return m_Instance;
		}
	}

	#endregion

	#region Private members

	private List<Pack> m_Packs = new List<Pack>();

	private bool m_IsInitialized = false;

	#endregion

	#region Public properties

	/// <summary>
	/// Every pack of the catalogue, in catalogue order.
	/// </summary>
	public List<Pack> Packs
	{
		get
		{
			EnsureInitialized();
			return m_Packs;
		}
	}

	public bool IsInitialized
	{
		get { return m_IsInitialized; }
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Reads the catalogue.
	/// </summary>
	public void Initialize()
	{
		m_Packs = new List<Pack>();
		m_IsInitialized = true;

		TextAsset asset = Resources.Load<TextAsset>( CATALOGUE_PATH );
		if ( asset == null || string.IsNullOrEmpty( asset.text ) )
		{
			Debug.LogError( "PackDefinition: no pack catalogue at Resources/" + CATALOGUE_PATH );
			return;
		}

		Catalogue catalogue = JsonUtility.FromJson<Catalogue>( asset.text );
		if ( catalogue == null || catalogue.Packs == null )
		{
			Debug.LogError( "PackDefinition: the pack catalogue cannot be read" );
			return;
		}

		foreach ( PackDefinitionData data in catalogue.Packs )
		{
			if ( data != null && !string.IsNullOrEmpty( data.Name ) )
			{
				data.Items = data.Items ?? new List<string>();
				data.Unlocks = data.Unlocks ?? new List<string>();
				m_Packs.Add( new Pack( data ) );
			}
		}
	}

	/// <summary>
	/// The pack named <paramref name="packName"/>, or null.
	/// </summary>
	public Pack GetPack( string packName )
	{
		if ( string.IsNullOrEmpty( packName ) )
		{
			return null;
		}
		return Packs.Find( pack => pack.Name == packName );
	}

	/// <summary>
	/// Whether the pack is free. An unknown pack is not.
	/// </summary>
	public bool IsPackFree( string packName )
	{
		Pack pack = GetPack( packName );
		return pack != null && pack.IsFree;
	}

	/// <summary>
	/// Whether the item belongs to a free pack. An item of no pack is not free.
	/// </summary>
	public bool IsItemFree( string itemId )
	{
		PackDefinitionData pack = GetPackForItem( itemId );
		return pack != null && pack.IsFree;
	}

	/// <summary>
	/// The items of the pack (empty for an unknown pack).
	/// </summary>
	public List<string> GetPackItems( string packName )
	{
		Pack pack = GetPack( packName );
		return pack != null ? new List<string>( pack.Items ) : new List<string>();
	}

	/// <summary>
	/// The pack that holds the item, or null.
	/// </summary>
	public PackDefinitionData GetPackForItem( string itemId )
	{
		if ( string.IsNullOrEmpty( itemId ) )
		{
			return null;
		}

		foreach ( Pack pack in Packs )
		{
			if ( pack.Data.Items.Contains( itemId ) )
			{
				return pack.Data;
			}
		}
		return null;
	}

	#endregion

	#region Private methods

	private void EnsureInitialized()
	{
		if ( !m_IsInitialized )
		{
			Initialize();
		}
	}

	#endregion
}
