/*
 * Tracks per-layer visibility and freeze flags plus the active layer for the level editor, and
 * pushes those flags onto each layer's entities. Freezing removes colliders from an entity's
 * linked object and button spot, and unfreezing adds them back. Hiding deactivates them.
 * LoadLayerState reads the flags from preferences keyed by level number, and AssignLayerToEntities
 * moves the selection into a layer so it takes on that layer's state.
 */
using System.Collections.Generic;
using BehaviourTree;
using Components;
using Events;
using ni.game.based;
using UnityEngine;

namespace LevelLayers
{
	public static class LayerManager
	{
		public static int GetActiveLayer()
		{
			return LayerManager.activeLayer;
		}

		/// <summary>
		/// Stores the layer first, then refreshes the layer panel only when asked and only while
		/// the editor is in Layers mode.
		/// </summary>
		public static void SetActiveLayer(int layer, bool refreshPanel = true)
		{
			LayerManager.activeLayer = layer;
			if (refreshPanel && LevelEditor.editorWindow.GetMode() == EditorMode.Layers)
			{
				LevelEditor.editorWindow.RefreshLayerPanel();
			}
		}

		/// <summary>
		/// Changes only the flags; entities keep whatever colliders and active state they already
		/// have.
		/// </summary>
		public static void ResetLayers()
		{
			for (int layer = 0; layer < GameRules.getLayerCount(); layer++)
			{
				LayerManager.layerVisible.Set(layer, true);
				LayerManager.layerFrozen.Set(layer, false);
			}
		}

		public static bool IsLayerFrozen(int layer)
		{
			return LayerManager.layerFrozen.get(layer);
		}

		public static bool IsActiveLayerFrozen()
		{
			return LayerManager.IsLayerFrozen(LayerManager.activeLayer);
		}

		/// <summary>
		/// A layer is editable only when it is both unfrozen and visible, so a hidden but unfrozen
		/// layer still returns false.
		/// </summary>
		public static bool CanEditActiveLayer()
		{
			return !LayerManager.IsLayerFrozen(LayerManager.activeLayer) && LayerManager.IsLayerVisible(LayerManager.activeLayer);
		}

		/// <summary>
		/// Each selected entity takes on its new layer's frozen and visible state, so moving an
		/// entity into a hidden layer hides it at once. Z-order is rebuilt after every entity.
		/// </summary>
		public static void AssignLayerToEntities(int layer)
		{
			foreach (EditablePart entity in SelectionSet.ToList())
			{
				LevelObject levelObject = LevelObject.getLevelObject();
				((EELevelObject)levelObject).changeEntityLayer(layer, entity);
				LayerManager.SetEntityFrozen(entity, LayerManager.IsLayerFrozen(layer));
				LayerManager.SetEntityVisible(entity, LayerManager.IsLayerVisible(layer));
				((EELevelObject)levelObject).updateZOrder();
			}
		}

		/// <summary>
		/// A missing preference counts as frozen and shown, so a level with no saved state opens
		/// with every layer frozen. For level 3, layer 0, the keys are Level3_FreezeLayer0 and
		/// Level3_HideLayer0.
		/// </summary>
		public static void LoadLayerState()
		{
			string text = LevelObject.getLevelObject().getLevelNum().ToString();
			for (int i = 0; i < GameRules.getLayerCount(); i++)
			{
				bool frozen = Preferences.getBool("Level" + text + "_FreezeLayer" + i, true);
				LayerManager.SetLayerFrozen(i, frozen);
			}
			for (int i = 0; i < GameRules.getLayerCount(); i++)
			{
				bool hidden = Preferences.getBool("Level" + text + "_HideLayer" + i, false);
				LayerManager.SetLayerVisible(i, !hidden);
			}
		}

		/// <summary>
		/// If the level object is not an EELevelObject, nothing changes, not even the flag.
		/// </summary>
		public static void SetLayerFrozen(int layer, bool frozen)
		{
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject != null)
			{
				LayerManager.layerFrozen.Set(layer, frozen);
				List<EditablePart> entities = eelevelObject.getEntities(layer);
				for (int i = 0; i < entities.Count; i++)
				{
					LayerManager.SetEntityFrozen(entities[i], frozen);
				}
			}
		}

		/// <summary>
		/// An entity may carry a linked object, a button spot, both or neither, and each present
		/// one has its collider removed or added.
		/// </summary>
		public static void SetEntityFrozen(EditablePart entity, bool frozen)
		{
			EntityObjectLink link = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
			if (link != null)
			{
				BaseObject baseObject = link.getObject();
				if (frozen)
				{
					baseObject.removeCollider();
				}
				else
				{
					baseObject.addCollider(null);
				}
			}
			ButtonComponent button = entity.getComponent<ButtonComponent>(ButtonComponent.Key);
			if (button != null)
			{
				Spot spot = button.spot;
				if (frozen)
				{
					spot.removeCollider();
				}
				else
				{
					spot.addCollider();
				}
			}
		}

		public static bool IsLayerVisible(int layer)
		{
			return LayerManager.layerVisible.get(layer);
		}

		public static bool IsActiveLayerVisible()
		{
			return LayerManager.IsLayerVisible(LayerManager.activeLayer);
		}

		public static void SetLayerVisible(int layer, bool visible)
		{
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject != null)
			{
				LayerManager.layerVisible.Set(layer, visible);
				List<EditablePart> entities = eelevelObject.getEntities(layer);
				for (int i = 0; i < entities.Count; i++)
				{
					LayerManager.SetEntityVisible(entities[i], visible);
				}
			}
		}

		public static void SetEntityVisible(EditablePart entity, bool visible)
		{
			EntityObjectLink link = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
			if (link != null)
			{
				link.getObject().setActive(visible);
			}
			ButtonComponent button = entity.getComponent<ButtonComponent>(ButtonComponent.Key);
			if (button != null)
			{
				// The spot is shown only when the entity is visible and the global show-spots
				// preference, true by default, is on.
				button.spot.setActive(visible && Preferences.getBool("GlobalShowSpotsCheckbox", true));
			}
		}

		/// <summary>
		/// Removes colliders on every layer without touching layerFrozen, so IsLayerFrozen still
		/// reports the earlier flags.
		/// </summary>
		public static void FreezeAllEntities()
		{
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject != null)
			{
				for (int i = 0; i < GameRules.getLayerCount(); i++)
				{
					List<EditablePart> entities = eelevelObject.getEntities(i);
					for (int j = 0; j < entities.Count; j++)
					{
						LayerManager.SetEntityFrozen(entities[j], true);
					}
				}
			}
		}

		private static int activeLayer = 0;

		/// <summary>
		/// Holds true for a layer that is shown. ResetLayers sets every entry true, and
		/// SetLayerVisible stores its flag here unchanged.
		/// </summary>
		private static readonly FixedSizeList<bool> layerVisible = new FixedSizeList<bool>(8);

		/// <summary>
		/// Holds true for a frozen layer. It is indexed by layer number like layerVisible, and
		/// ResetLayers clears every entry.
		/// </summary>
		private static readonly FixedSizeList<bool> layerFrozen = new FixedSizeList<bool>(8);
	}
}
