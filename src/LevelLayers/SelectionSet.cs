using A;
using System.Collections.Generic;

using Components;
using Events;

namespace LevelLayers
{
    /// <summary>
    /// A static list of selected editable parts, shared by the whole editor and kept free of
    /// duplicates. Add checks that the entity's layer is neither frozen nor hidden unless forced,
    /// then shows its selector and hotzone through SelectionVisuals. Remove hides them again and
    /// drops the entity. Each change can fire a SelectionChangedEvent; the bulk methods suppress
    /// per-item events and fire one at the end. GetSingle returns an entity only when exactly one
    /// is selected, and the panels rely on that.
    /// </summary>
    public static class SelectionSet
    {
        private static readonly List<EditablePart> entities = new List<EditablePart>();

        public static void Clear()
        {
            entities.Clear();
        }

        public static int GetCount()
        {
            return entities.Count;
        }

        public static bool Contains(EditablePart entity)
        {
            return entities.Contains(entity);
        }

        public static List<EditablePart> ToList()
        {
            // Returns a copy, so callers can iterate it while Remove changes the live list.
            return new List<EditablePart>(entities);
        }

        public static EditablePart GetFirst()
        {
            if (entities.Count == 0)
            {
                return null;
            }
            return entities[0];
        }

        public static EditablePart GetSingle()
        {
            // Returns null for zero entries and for two or more.
            if (entities.Count != 1)
            {
                return null;
            }
            return entities[0];
        }

        public static bool CanSelect(EditablePart entity)
        {
            LayerData layer = entity.getComponent<LayerData>(LayerData.Key);
            // Selectable only if the layer is not frozen and IsLayerVisible returns true for it.
            // The entity must have LayerData.
            return !LayerManager.IsLayerFrozen(layer.myLayerIndex) && LayerManager.IsLayerVisible(layer.myLayerIndex);
        }

        public static void Add(EditablePart entity, SpotBuilder builder, bool force = false, bool notify = true)
        {
            // force skips the layer check. An entity already selected keeps the selector and
            // hotzone it has, so Remove finds just one to take away.
            if (force || CanSelect(entity))
            {
                if (!entities.Contains(entity))
                {
                    entities.Add(entity);
                    SelectionVisuals.SetSelectorVisible(entity, true, builder);
                    SelectionVisuals.SetHotzoneAlpha(entity, true);
                }
            }

            // The event fires even when nothing was added, such as for an entity on a frozen layer
            // or one already selected.
            if (notify)
            {
                GameContext.EventBus.fireEvent<SelectionChangedEvent>(new SelectionChangedEvent(true));
            }
        }

        public static void AddRange(List<EditablePart> list, SpotBuilder builder, bool force = false, bool notify = true)
        {
            foreach (EditablePart entity in list)
            {
                // notify is false here, so a list of ten entities fires one event rather than
                // eleven.
                Add(entity, builder, force, false);
            }

            if (notify)
            {
                GameContext.EventBus.fireEvent<SelectionChangedEvent>(new SelectionChangedEvent(true));
            }
        }

        public static void Remove(EditablePart entity, SpotBuilder builder, bool notify = true)
        {
            // Visuals are cleared before the list is touched, so removing an entity that was not
            // selected still calls SelectionVisuals and still fires the event.
            SelectionVisuals.SetSelectorVisible(entity, false, builder);
            SelectionVisuals.SetHotzoneAlpha(entity, false);
            entities.Remove(entity);

            if (notify)
            {
                GameContext.EventBus.fireEvent<SelectionChangedEvent>(new SelectionChangedEvent(false));
            }
        }

        public static void RemoveAll(SpotBuilder builder, bool notify = true)
        {
            List<EditablePart> list = ToList();
            // Iterates the copy from the end, because Remove changes the live list.
            for (int i = list.Count - 1; i >= 0; --i)
            {
                Remove(list[i], builder, false);
            }

            if (notify)
            {
                GameContext.EventBus.fireEvent<SelectionChangedEvent>(new SelectionChangedEvent(false));
            }
        }

        public static void RemoveLayer(int layer, SpotBuilder builder, bool notify = true)
        {
            List<EditablePart> list = ToList();
            for (int i = list.Count - 1; i >= 0; --i)
            {
                // Every selected entity must have LayerData; only those on the given layer are
                // removed.
                if (list[i].getComponent<LayerData>(LayerData.Key).myLayerIndex == layer)
                {
                    Remove(list[i], builder, false);
                }
            }

            if (notify)
            {
                GameContext.EventBus.fireEvent<SelectionChangedEvent>(new SelectionChangedEvent(false));
            }
        }
    }
}
