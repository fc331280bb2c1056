/*
 * Static helpers for building creativity lab items. They find a child transform by name, tint
 * renderers with a multi color ramp color and ramp material, build ramp material names, and list
 * food item ids of a type for the current builder character. Changing CurrentBuilderId triggers
 * ResetPopupLists with a partial reset.
 */
namespace TruckLayoutBuilder
{
    using UnityEngine;
    using System.Collections.Generic;

    public class ItemBuilderHelper
    {

        public const string EMPTY_SPRITE_NAME = "<none>";
        public const string ASSET_DROP_ZONE_LABEL = "Asset Drop Zone";

        public const int ASSET_PATH_DROP_ZONE_WIDTH = 300;
        public const int DROP_ZONE_HEIGHT = 20;

        public const string OTHER_RESOURCES_BUILDER_PATH = "Assets/OtherResources/Prefabs/GameScene/";
        public const string RESOURCES_BUILDER_PATH = "Assets/Resources/Prefabs/GameScene/";

        /// <summary>
        /// Format string taking a builder folder as {0} and a material name as {1}.
        /// </summary>
        private const string MATERIAL_ASSET_PATH = "Assets/OtherResources/Prefabs/GameScene/{0}/Materials/{1}.mat";

        /// <summary>
        /// Unity appends this suffix to instantiated object names; BuildMaterialName strips it.
        /// </summary>
        public const string INSTANTIATION_JUNK = "(Clone)";

        private const string COLOR_RAMP_SHADER_NAME 	= "TelraTia/Color Ramp Alpha Multi";
        private const string RAMP_TEXTURE_PROPERTY		= "_RampTex";

        private static readonly Color DEFAULT_STYLE_TEXT_COLOR = Color.white;

        private const int MIN_DROP_ZONE_WIDTH = 50;
        private const int MIN_DROP_ZONE_HEIGHT = 20;

        private static eCharacterId m_CurrentBuilderId = eCharacterId.STRAWBERRY;

        public static eCharacterId CurrentBuilderId
        {
            get { return m_CurrentBuilderId; }
            // Stores the id and resets popup lists when the current id is null or differs; setting
            // the same id does nothing.
            set
            {
                if ( m_CurrentBuilderId == null || m_CurrentBuilderId != value )
                {
                    m_CurrentBuilderId = (eCharacterId)value;
                    ResetPopupLists( true );
                }
            }
        }
        public static string m_CurrentCharacterName = string.Empty;

        protected static Shader ColorRampShader
        {
            get
            {
                return null;
            }
        }

        public static string[] 	CharacterIdsPopup
        {
            get { return null; }
        }

        public static string[] 	TreatTypesPopup
        {
            get { return null; }
        }

        public static string[] 	FoodItemIdsPopup
        {
            get { return null; }
        }

        public static string[] 	FoodItemTypesPopup
        {
            get { return null; }
        }

        public static string[] 	FlavourIdsPopup
        {
            get { return null; }
        }

        public static string[] 	SauceIdsPopup
        {
            get { return null; }
        }

        public static string[] 	ToppingIdsPopup
        {
            get { return null; }
        }

        public static string[] 	FruitSliceIdsPopup
        {
            get { return null; }
        }

        /// <summary>
        /// The match list starts null and is filled through ref. The first match found under
        /// currentTransform is returned, or null when nothing matches.
        /// </summary>
        public static Transform FindTransformOfName( string transformName, Transform currentTransform )
        {
            List< Transform > 	result = null;

            GenericFunctions.FindAllTransformsContainingName( transformName, currentTransform, ref result, true, false );

            if ( result != null && result.Count > 0 )
            {
                return result[ 0 ];
            }

            return null;
        }

        /// <summary>
        /// Does nothing if the object or ramp is null. With applyToChildren, every child renderer,
        /// inactive ones included, is tinted when its name contains identifier, and an empty
        /// identifier matches all. Otherwise only the object's own Renderer is used. No shared list
        /// is passed on, so each renderer gets its own material instance.
        /// </summary>
        public static void ApplySimpleColorRamp( GameObject obj, Texture colorRamp, int colorRampIndex, int colorRampAmount, bool applyToChildren = true, string identifier = "" )
        {
            if ( obj == null || colorRamp == null )
            {
                return;
            }

            if ( applyToChildren )
            {
                Renderer[] childRenderers = obj.GetComponentsInChildren< Renderer >( true );

                for ( int i = 0; i < childRenderers.Length; ++i )
                {
                    if ( string.IsNullOrEmpty( identifier ) || childRenderers[ i ].name.Contains( identifier ) )
                    {
                        ApplySimpleColorRamp( childRenderers[ i ], colorRamp, colorRampIndex, colorRampAmount );
                    }
                }
            }
            else
            {
                ApplySimpleColorRamp( obj.GetComponent< Renderer >(), colorRamp, colorRampIndex, colorRampAmount );
            }
        }

        /// <summary>
        /// Acts only in play mode. The tint comes from the ramp index and amount. An AlriLix
        /// component takes it as its color; otherwise every vertex color of the MeshFilter's mesh
        /// is set, which requires a MeshFilter on the same object.
        /// </summary>
        public static void ApplySimpleColorRamp( Renderer renderer, Texture colorRamp, int colorRampIndex, int colorRampAmount, List< Material > sharedMaterials = null )
        {
            if ( Application.isPlaying )
            {
                if ( renderer != null && colorRamp != null )
                {
                    Color 		multiRampColor 	= GenericFunctions.GetMultiColorRampColor( colorRampIndex, colorRampAmount );
                    AlriLix alriLix 	= renderer.GetComponent< AlriLix >();

                    if ( alriLix != null )
                    {
                        alriLix.color = multiRampColor;
                    }
                    else
                    {
                        // MeshFilter.mesh gives this object its own mesh copy, so other objects
                        // sharing the original mesh keep their colors.
                        Mesh 	mesh 			= renderer.GetComponent< MeshFilter >().mesh;
                        Color[] meshColor 		= new Color[ mesh.vertexCount ];

                        for ( int i = 0; i < mesh.vertexCount; ++i )
                        {
                            meshColor[ i ] = multiRampColor;
                        }

                        mesh.colors = meshColor;
                    }

                    // With a list, materials are pooled. An entry with the same main texture and
                    // ramp texture is reused; otherwise a copy of the current shared material gets
                    // the ramp shader and texture and is appended. Two renderers with the same
                    // texture and ramp therefore end up sharing one material.
                    if ( sharedMaterials != null )
                    {
                        Material newMaterial = null;

                        for ( int i = 0; i < sharedMaterials.Count; ++i )
                        {
                            if ( sharedMaterials[i].mainTexture == renderer.sharedMaterial.mainTexture && sharedMaterials[i].GetTexture( RAMP_TEXTURE_PROPERTY ) == colorRamp )
                            {
                                newMaterial = sharedMaterials[i];
                                break;
                            }
                        }

                        if ( newMaterial == null )
                        {
                            newMaterial 		= new Material( renderer.sharedMaterial );
                            newMaterial.shader 	= Shader.Find( COLOR_RAMP_SHADER_NAME );
                            newMaterial.SetTexture( RAMP_TEXTURE_PROPERTY, colorRamp );
                            sharedMaterials.Add( newMaterial );
                        }

                        renderer.sharedMaterial = newMaterial;
                    }
                    else
                    {
                        // Without a list, renderer.material gives this renderer its own instance,
                        // which is then switched to the ramp shader.
                        renderer.material.shader = Shader.Find( COLOR_RAMP_SHADER_NAME );
                        renderer.material.SetTexture( RAMP_TEXTURE_PROPERTY, colorRamp );
                    }
                }
            }
        }

        public static Object[] DropZone( string title, int width, int height, GUIStyle style = null )
        {
            return null;
        }

        public static void ResetPopupLists( bool partialReset = false )
        {
        }

        /// <summary>
        /// Removes the clone suffix, then either cuts from the first '@' onward or appends '_',
        /// then appends the ramp name. Example: 'Cone@Old' with ramp 'Red' gives 'ConeRed', while
        /// 'Cone (Clone)' gives 'Cone _Red'.
        /// </summary>
        private static string BuildMaterialName( string originalMaterialName, string rampTextureName )
        {
            string materialName = originalMaterialName.Replace( INSTANTIATION_JUNK, string.Empty );

            int index = materialName.IndexOf('@');

            if ( index >= 0 )
            {
                materialName = materialName.Remove( index );
            }
            else
            {
                materialName += "_";
            }

            materialName += rampTextureName;

            return materialName;
        }

        /// <summary>
        /// The result always starts with NONE as a string. Candidates are the current builder
        /// character's entry in CHARACTER_FOOD_ITEMS, or every eFoodItemId value when there is
        /// none. Only ids whose GET_TYPE entry equals type are added.
        /// </summary>
        private static List< string > GetFoodItemIdsOfType( eFoodItemType type )
        {
            List< string > 	result 				= new List<string>();
            result.Add(eFoodItemId.NONE.ToString());
            List< eFoodItemId > 	foodItemIds 	= new List<eFoodItemId>();
            if(m_CurrentBuilderId!=null && eFoodItemId.CHARACTER_FOOD_ITEMS.ContainsKey(m_CurrentBuilderId))
                foodItemIds = eFoodItemId.CHARACTER_FOOD_ITEMS[ m_CurrentBuilderId ];
            else
                eFoodItemId.NONE.Values.ForEach(x => { foodItemIds.Add(x as eFoodItemId);  });
            for ( int i = 0; i < foodItemIds.Count; ++i )
            {
                if ( eFoodItemId.GET_TYPE.ContainsKey( foodItemIds[i] ) && eFoodItemId.GET_TYPE[ foodItemIds[i] ] == type )
                {
                    result.Add( foodItemIds[i] );
                }
            }

            return result;
        }
    }
}
