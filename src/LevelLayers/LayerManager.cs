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

		public static void SetActiveLayer(int aa, bool ab = true)
		{
			LayerManager.activeLayer = aa;
			// The layer panel is redrawn only when asked to and while the editor is in Layers
			// mode.
			if (ab && LevelEditor.editorWindow.GetMode() == EditorMode.Layers)
			{
				LevelEditor.editorWindow.RefreshLayerPanel();
			}
		}

		public static void ResetLayers()
		{
			for (int aa = 0; aa < GameRules.getLayerCount(); aa++)
			{
				LayerManager.layerVisible.Set(aa, true);
				LayerManager.layerFrozen.Set(aa, false);
			}
		}

		public static bool IsLayerFrozen(int aa)
		{
			return LayerManager.layerFrozen.get(aa);
		}

		public static bool IsActiveLayerFrozen()
		{
			return LayerManager.IsLayerFrozen(LayerManager.activeLayer);
		}

		public static bool CanEditActiveLayer()
		{
			// Editing needs the active layer to be unfrozen and its stored flag to be true, which
			// is the shown state.
			return !LayerManager.IsLayerFrozen(LayerManager.activeLayer) && LayerManager.IsLayerHidden(LayerManager.activeLayer);
		}

		public static void AssignLayerToEntities(int aa)
		{
			foreach (EditablePart d in SelectionSet.ToList())
			{
				LevelObject levelObject = LevelObject.getLevelObject();
				((EELevelObject)levelObject).changeEntityLayer(aa, d);
				// Moved entities take on the frozen and shown state of their new layer, so they
				// match entities already on it.
				LayerManager.SetEntityFrozen(d, LayerManager.IsLayerFrozen(aa));
				LayerManager.SetEntityVisible(d, LayerManager.IsLayerHidden(aa));
				((EELevelObject)levelObject).updateZOrder();
			}
		}

		public static void LoadLayerState()
		{
			string text = LevelObject.getLevelObject().getLevelNum().ToString();
			for (int i = 0; i < GameRules.getLayerCount(); i++)
			{
				// With no saved value, each layer loads frozen. Freeze state is loaded before
				// visibility for every layer.
				bool flag = Preferences.getBool("Level" + text + "_FreezeLayer" + i, true);
				LayerManager.SetLayerFrozen(i, flag);
			}
			for (int i = 0; i < GameRules.getLayerCount(); i++)
			{
				bool flag = Preferences.getBool("Level" + text + "_HideLayer" + i, false);
				// The saved HideLayer flag is inverted before storing, so a layer saved as hidden
				// (true) is stored as false and its objects are deactivated.
				LayerManager.SetLayerHidden(i, !flag);
			}
		}

		public static void SetLayerFrozen(int aa, bool ab)
		{
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			// Layer state changes only when the current level object is an EELevelObject.
			// Otherwise the call does nothing and the stored flag stays unchanged.
			if (eelevelObject != null)
			{
				LayerManager.layerFrozen.Set(aa, ab);
				List<EditablePart> entities = eelevelObject.getEntities(aa);
				for (int i = 0; i < entities.Count; i++)
				{
					LayerManager.SetEntityFrozen(entities[i], ab);
				}
			}
		}

		public static void SetEntityFrozen(EditablePart aa, bool ab)
		{
			EntityObjectLink v = aa.getComponent<EntityObjectLink>(EntityObjectLink.Key);
			if (v != null)
			{
				BaseObject baseObject = v.getObject();
				if (ab)
				{
					// A frozen entity loses its collider, and unfreezing adds one back.
					baseObject.removeCollider();
				}
				else
				{
					baseObject.addCollider(null);
				}
			}
			ButtonComponent s = aa.getComponent<ButtonComponent>(ButtonComponent.Key);
			if (s != null)
			{
				Spot spot = s.spot;
				if (ab)
				{
					spot.removeCollider();
				}
				else
				{
					spot.addCollider();
				}
			}
		}

		public static bool IsLayerHidden(int aa)
		{
			// Returns the shown flag as it is, so true means the layer is visible.
			// AssignLayerToEntities passes this value straight to SetEntityVisible.
			return LayerManager.layerVisible.get(aa);
		}

		public static bool IsActiveLayerHidden()
		{
			return LayerManager.IsLayerHidden(LayerManager.activeLayer);
		}

		public static void SetLayerHidden(int aa, bool ab)
		{
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject != null)
			{
				LayerManager.layerVisible.Set(aa, ab);
				List<EditablePart> entities = eelevelObject.getEntities(aa);
				for (int i = 0; i < entities.Count; i++)
				{
					LayerManager.SetEntityVisible(entities[i], ab);
				}
			}
		}

		public static void SetEntityVisible(EditablePart aa, bool ab)
		{
			EntityObjectLink v = aa.getComponent<EntityObjectLink>(EntityObjectLink.Key);
			if (v != null)
			{
				v.getObject().setActive(ab);
			}
			ButtonComponent s = aa.getComponent<ButtonComponent>(ButtonComponent.Key);
			if (s != null)
			{
				// A spot is shown only if its layer is visible and the global show-spots setting
				// is on, which defaults to true.
				s.spot.setActive(ab && Preferences.getBool("GlobalShowSpotsCheckbox", true));
			}
		}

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
		/// SetLayerHidden stores its flag here unchanged.
		/// </summary>
		private static readonly FixedSizeList<bool> layerVisible = new FixedSizeList<bool>(8);

		private static readonly FixedSizeList<bool> layerFrozen = new FixedSizeList<bool>(8);
	}
}
