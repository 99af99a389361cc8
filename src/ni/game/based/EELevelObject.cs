/*
 * Keeps a level's editable entities in one ordered list per layer, and parents each entity's
 * object under a per-layer child object. It also tracks the entities that have a ButtonComponent
 * as spots, and keeps each entity's unit data from the level file. load goes through loadEntity,
 * the createEntityFor* factories and addEntity, then turns layer and list position into Z with
 * updateZOrder and collects the spots again with buildGraph. serialize writes the same format
 * back, layer by layer in list order. The reordering methods change only list order, so Z follows
 * them only after updateZOrder runs.
 */
using System.Collections.Generic;
using A;
using BehaviourTree;
using Components;
using Events;
using LevelLayers;
using ni.animation;
using ni.animation.mesh;
using ni.game.spots;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based
{
    /// <summary>
    /// Level object with entities by layer and its spot entities. Entities later in a
    /// layer list and on higher layers are drawn in front (smaller Z).
    /// </summary>
    public class EELevelObject : LevelObject
    {
        /// <summary>
        /// Z step between layers. A layer's Z range stays apart from the next one only while it
        /// holds fewer than 1000 entities (1000 × ORDER_DEPTH = LAYER_DEPTH).
        /// </summary>
        private const float LAYER_DEPTH = 10f;
        /// <summary>
        /// Z step between neighbouring entries of one layer list. A later entry gets a smaller Z
        /// and is drawn in front.
        /// </summary>
        private const float ORDER_DEPTH = 0.01f;

        /// <summary>
        /// A spot's type is its index in this list. The index is stored under "spot" in the level
        /// file and doubles as the spot's frame. serializeEntity finds it again from the entity's
        /// name, so a spot whose name is not in this list is written as -1.
        /// </summary>
        private static readonly List<Str> ourSpotTypeNames = new List<Str> { Str.create("point"), Str.create("base") };
        /// <summary>
        /// Level-file keys that count as unit data. Any one of them makes loadEntity keep the whole
        /// item, and serializeEntity writes back only these keys, as strings.
        /// </summary>
        private static readonly string[] ourUnitKeys = { "role", "brain", "workerBase", "workerDot", "highlight" };

        /// <summary>
        /// One list per layer, where list position is the draw order. It is created on first use by
        /// layers() and never resized.
        /// </summary>
        private List<EditablePart>[] myLayers;
        /// <summary>
        /// Entities with a ButtonComponent, in the order addEntity or buildGraph met them.
        /// findNearestSpotIndex returns indices into this list.
        /// </summary>
        private readonly DotList<EntityBase> mySpots = new DotList<EntityBase>(16);
        /// <summary>
        /// The whole level-file item of each entity that had unit keys. Entries are dropped by
        /// removeEntity and destroyEntities.
        /// </summary>
        private readonly Dictionary<EntityBase, JsonSerializer> myEntityData = new Dictionary<EntityBase, JsonSerializer>();
        /// <summary>
        /// Per-layer parent objects, created lazily by layerObject.
        /// </summary>
        private BaseObject[] myLayerObjects;
        private JsonSerializer myTutorialStep;
        private JsonSerializer myBirds;

        private List<EditablePart>[] layers()
        {
            // The layer count is read from GameRules only on this first call. Later changes to the
            // rules do not resize the array.
            if (myLayers == null)
            {
                myLayers = new List<EditablePart>[GameRules.getLayerCount()];
                for (int i = 0; i < myLayers.Length; i++)
                    myLayers[i] = new List<EditablePart>();
            }
            return myLayers;
        }

        public List<EditablePart> getEntities(int layer)
        {
            return layers()[layer];
        }

        /// <summary>
        /// The child object "LayerN" that holds the objects of layer N's entities.
        /// </summary>
        private BaseObject layerObject(int layer)
        {
            // Sized from layers(), so both arrays always have the same length.
            if (myLayerObjects == null)
                myLayerObjects = new BaseObject[layers().Length];
            if (myLayerObjects[layer] == null)
            {
                // Created the first time an entity is placed on this layer, and added as a child
                // at the level's origin.
                myLayerObjects[layer] = createObject<BaseObject>();
                myLayerObjects[layer].name = "Layer" + layer;
                addChild(myLayerObjects[layer], Vector3.zero);
            }
            return myLayerObjects[layer];
        }

        private void placeOnLayer(EntityBase e, int layer)
        {
            // Records the layer index in the entity's LayerData. Every placement path goes through
            // here, so the recorded index follows the list the entity sits in.
            e.getComponent<LayerData>(GameContext.Entities.createComponent<LayerData>(typeof(LayerData))).myLayerIndex = layer;
            EntityObjectLink link = e.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            // An entity without a linked object only gets its layer index recorded.
            if (link != null && link.getObject() != null)
            {
                // Moves the object under the layer's parent at the link's position. applyTransform
                // then pushes the link's values onto the object.
                layerObject(layer).addChild(link.getObject(), link.getPosition(), false);
                link.applyTransform();
            }
        }

        /// <summary>
        /// The level file's "tutorial" step, or null.
        /// </summary>
        public JsonSerializer getTutorialStep()
        {
            return myTutorialStep;
        }

        public DotList<EntityBase> getSpots()
        {
            return mySpots;
        }

        /// <summary>
        /// The entity data that the level file gave for a unit (role, brain, workerBase), or null.
        /// </summary>
        public JsonSerializer getEntityData(EntityBase e)
        {
            JsonSerializer data;
            // For an entity with no entry, TryGetValue leaves data at its default, so the method
            // returns null.
            myEntityData.TryGetValue(e, out data);
            return data;
        }

        /// <summary>The level file's birds setup (UnitsManager starts a BirdsHolder from it), or null.</summary>
        public JsonSerializer getBirdsData()
        {
            return myBirds;
        }

        public void addEntity(int layer, EditablePart e)
        {
            // Removing first means adding an entity that is already in the level moves it instead
            // of duplicating it. It also drops the entity's unit data, which is why loadEntity
            // stores that data only after this call.
            removeEntity(e);
            layers()[layer].Add(e);
            placeOnLayer(e, layer);
            // Having a ButtonComponent is what makes an entity a spot.
            if (e.getComponent<ButtonComponent>(ButtonComponent.Key) != null)
                mySpots.put(e);
        }

        /// <summary>
        /// Takes the entity out of the level; its object and the entity itself stay alive.
        /// </summary>
        public void removeEntity(EditablePart e)
        {
            foreach (List<EditablePart> list in layers())
                list.Remove(e);
            mySpots.remove(e);
            // The unit data goes with the entity. Adding it back later does not restore that data.
            myEntityData.Remove(e);
        }

        public void changeEntityLayer(int layer, EditablePart e)
        {
            // Unlike addEntity, this leaves the spot list and the unit data untouched.
            foreach (List<EditablePart> list in layers())
                list.Remove(e);
            layers()[layer].Add(e);
            placeOnLayer(e, layer);
        }

        /// <summary>
        /// Swaps the two lists, then places each entity again so that its LayerData and parent
        /// object match its new index. Z stays as it was until updateZOrder runs.
        /// </summary>
        public void swapLayers(int a, int b)
        {
            List<EditablePart> list = layers()[a];
            layers()[a] = layers()[b];
            layers()[b] = list;
            setLayerIndex(a);
            setLayerIndex(b);
        }

        private void setLayerIndex(int layer)
        {
            foreach (EditablePart e in layers()[layer])
                placeOnLayer(e, layer);
        }

        public void moveEntityUpOnLayer(EntityBase e)
        {
            moveOnLayer(e, 1);
        }

        public void moveEntityDownOnLayer(EntityBase e)
        {
            moveOnLayer(e, -1);
        }

        private void moveOnLayer(EntityBase e, int step)
        {
            foreach (List<EditablePart> list in layers())
            {
                int i = list.IndexOf(e as EditablePart);
                if (i < 0)
                    continue;
                // At either end of the list the clamp gives j == i, so the swap does nothing. For
                // a list of 3 with i = 2 and step 1, j is 2.
                int j = Mathf.Clamp(i + step, 0, list.Count - 1);
                list[i] = list[j];
                list[j] = (EditablePart) e;
                // Only the first list that holds the entity is changed.
                return;
            }
        }

        /// <summary>
        /// Moves the entities to the back of their layers, keeping their relative order.
        /// </summary>
        public void moveEntitiesTopDownOnLayers(List<EditablePart> entities)
        {
            foreach (List<EditablePart> list in layers())
            {
                // FindAll keeps list order, which preserves relative order. For [a,b,c,d] with
                // entities {d,b}, moved is [b,d] and the list becomes [b,d,a,c]. Index 0 gets the
                // largest Z, so it is drawn at the back.
                List<EditablePart> moved = list.FindAll(entities.Contains);
                list.RemoveAll(entities.Contains);
                list.InsertRange(0, moved);
            }
        }

        /// <summary>
        /// Moves the entities to the front of their layers, keeping their relative order.
        /// </summary>
        public void moveEntitiesTopUpOnLayers(List<EditablePart> entities)
        {
            foreach (List<EditablePart> list in layers())
            {
                List<EditablePart> moved = list.FindAll(entities.Contains);
                list.RemoveAll(entities.Contains);
                // Appending puts the entities at the highest indices, which get the smallest Z and
                // are drawn in front. [a,b,c,d] with {d,b} becomes [a,c,b,d].
                list.AddRange(moved);
            }
        }

        public void updateZOrder()
        {
            for (int i = 0; i < layers().Length; i++)
                updateZOrder(i);
        }

        public void updateZOrder(int layer)
        {
            List<EditablePart> list = layers()[layer];
            for (int i = 0; i < list.Count; i++)
            {
                EntityObjectLink link = list[i].getComponent<EntityObjectLink>(EntityObjectLink.Key);
                // An entry without a link is skipped but still uses up its index i.
                if (link == null)
                    continue;
                // Example: layer 2, index 3 gives Z = -20 - 0.03 = -20.03.
                link.Z = -layer * LAYER_DEPTH - i * ORDER_DEPTH;
                link.applyTransform();
            }
        }

        /// <summary>
        /// Index in getSpots() of the spot nearest to a world point (X and Y only), or -1.
        /// </summary>
        public int findNearestSpotIndex(Vector3 pos)
        {
            // Stays -1 when there are no spots.
            int result = -1;
            float best = float.MaxValue;
            for (int i = 0; i < mySpots.size(); i++)
            {
                Vector3 p = spotPosition(i);
                // Squared XY distance, which ranks the same as the true distance. The strict <
                // keeps the earlier spot on a tie.
                float d = new Vector2(p.x - pos.x, p.y - pos.y).sqrMagnitude;
                if (d < best)
                {
                    best = d;
                    result = i;
                }
            }
            return result;
        }

        private Vector3 spotPosition(int i)
        {
            // Uses the object's world position rather than the link's X and Y.
            return mySpots.get(i).getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject().transform.position;
        }

        /// <summary>
        /// Collects the spot entities of all layers again.
        /// </summary>
        public void buildGraph()
        {
            // Rebuilt from scratch in layer order, then list order, so indices from earlier calls
            // may no longer point to the same spot.
            mySpots.clear();
            foreach (List<EditablePart> list in layers())
                foreach (EditablePart e in list)
                    if (e.getComponent<ButtonComponent>(ButtonComponent.Key) != null)
                        mySpots.put(e);
        }

        public static List<Str> getSpotTypeNames()
        {
            return ourSpotTypeNames;
        }

        /// <summary>
        /// A spot entity: its object is a Spot of the given type.
        /// </summary>
        public static EditablePart createEntityForSpot(int index)
        {
            // The spot's type and frame both come from the type index.
            Spot spot = createObject<Spot>(null, true);
            spot.name = ourSpotTypeNames[index].String;
            spot.setup(0.3f, false);
            spot.setType(index);
            spot.setFrame(index);
            spot.addCollider();

            // The entity's name is the type name, which is what serializeEntity maps back to the
            // index.
            EditablePart e = createEntity(spot, ourSpotTypeNames[index]);
            // Attaching a ButtonComponent marks the entity as a spot for addEntity and buildGraph.
            ButtonComponent button = e.getComponent<ButtonComponent>(GameContext.Entities.createComponent<ButtonComponent>(typeof(ButtonComponent)));
            button.myShapeModel = spot;
            button.spot = spot;
            button.createdAnimator = spot;
            return e;
        }

        /// <summary>
        /// An animated entity: its object is created from the animator resource and set to the
        /// sequence when one is given.
        /// </summary>
        public static EditablePart createEntityForAnimator(Str animator, Str sequence, object arg, SequenceSwitchType switchType)
        {
            // If the resource is not a MeshAnimator, the entity gets no sequence and no
            // AnimationComponent. serializeEntity then writes neither a "spot" nor an "animator"
            // field for it.
            BaseObject animObject = AnimatorRegistry.createFromResource(animator, false, false, false);
            MeshAnimator meshAnimator = animObject as MeshAnimator;
            if (meshAnimator != null && !Str.isNullOrEmpty(sequence))
                meshAnimator.setSequence(sequence, switchType);

            EditablePart e = createEntity(animObject, animator);
            if (meshAnimator != null)
                e.getComponent<AnimationComponent>(GameContext.Entities.createComponent<AnimationComponent>(typeof(AnimationComponent))).SetAnimator(meshAnimator);
            // Animated entities can take dots in the editor.
            e.getComponent<DotComponent>(GameContext.Entities.createComponent<DotComponent>(typeof(DotComponent)));
            return e;
        }

        private static EditablePart createEntity(BaseObject obj, Str name)
        {
            EditablePart e = (EditablePart) GameContext.Entities.createEntity();
            EntityObjectLink link = e.getComponent<EntityObjectLink>(GameContext.Entities.createComponent<EntityObjectLink>(typeof(EntityObjectLink)));
            link.SetObject(obj);
            // The link is set to update its object every frame.
            link.updateEveryFrame = true;
            e.getComponent<NameComponent>(GameContext.Entities.createComponent<NameComponent>(typeof(NameComponent))).SetName(name);
            e.getComponent<LayerData>(GameContext.Entities.createComponent<LayerData>(typeof(LayerData)));
            e.getComponent<ActionsComponent>(GameContext.Entities.createComponent<ActionsComponent>(typeof(ActionsComponent)));
            // Registered with the entity manager. destroyEntities removes it again.
            GameContext.Entities.addEntity(e);
            return e;
        }

        public void serialize(JsonSerializer s)
        {
            // Tutorial and birds are written back exactly as they were loaded.
            s.add("level", getLevelNum());
            if (myTutorialStep != null)
                s.add("tutorial", myTutorialStep);
            if (myBirds != null)
                s.add("birds", myBirds);
            // Written layer by layer in list order. load appends them back in file order, which
            // restores the draw order.
            JsonSerializer.Array items = s.addArray("entities", null);
            for (int layer = 0; layer < layers().Length; layer++)
                foreach (EditablePart e in layers()[layer])
                    serializeEntity(items.addItem(), e, layer);
        }

        private void serializeEntity(JsonSerializer item, EditablePart e, int layer)
        {
            Str name = e.getComponent<NameComponent>(NameComponent.Key).getName();
            AnimationComponent anim = e.getComponent<AnimationComponent>(AnimationComponent.Key);
            // A spot is written by type index alone. The animator fields are only for non-spot
            // entities.
            if (e.getComponent<ButtonComponent>(ButtonComponent.Key) != null)
                item.add("spot", ourSpotTypeNames.IndexOf(name));
            else if (anim != null)
            {
                item.add("animator", anim.getAnimator().getName());
                item.add("sequence", anim.getAnimator().getCurrentSequenceName(false));
                // The name is written only when it differs from the animator name. Otherwise load
                // falls back to the name createEntity gave.
                if (name != anim.getAnimator().getName())
                    item.add("name", name);
            }
            EntityObjectLink link = e.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            item.add("layer", layer);
            item.add("x", link.X);
            item.add("y", link.Y);
            item.add("z", link.Z);
            // Scale is written only when it is not 1, which is the default loadEntity assumes.
            if (link.getScaleX() != 1f || link.getScaleY() != 1f)
            {
                item.add("sx", link.getScaleX());
                item.add("sy", link.getScaleY());
            }
            LabelData label = e.getComponent<LabelData>(LabelData.Key);
            if (label != null)
            {
                item.add("lx", label.getScaleX());
                item.add("ly", label.getScaleY());
            }
            JsonSerializer data = getEntityData(e);
            if (data != null)
                foreach (string key in ourUnitKeys)
                    if (data.has(key))
                        item.add(key, data.getString(key, ""));

            DotComponent dots = e.getComponent<DotComponent>(DotComponent.Key);
            // No "dots" array is written when there are no dots.
            if (dots == null || dots.getDots().size() == 0)
                return;
            JsonSerializer.Array dotItems = item.addArray("dots", null);
            for (int i = 0; i < dots.getDots().size(); i++)
            {
                Dot dot = dots.getDots().get(i);
                JsonSerializer d = dotItems.addItem();
                d.add("data", dot.myData);
                d.add("x", dot.myPosition.x);
                d.add("y", dot.myPosition.y);
                d.add("z", dot.myPosition.z);
                d.add("angle", dot.myAngle);
                // Each flag is written only when it differs from the default that loadEntity
                // assumes.
                if (!dot.myIsLocalDot)
                    d.add("global", true);
                if (!dot.myIsVisibleInEditor)
                    d.add("hidden", true);
            }
        }

        public void save(string path)
        {
            JsonSerializer s = new JsonSerializer();
            serialize(s);
            new WriteToDiskSimple(path).writeToDisk(s.serialize());
        }

        /// <summary>
        /// Builds the level's entities from a level file (the format serialize writes).
        /// </summary>
        public void load(JsonSerializer level)
        {
            // If the file has no "level" field, the current level number is kept.
            setLevelNum(level.getInt("level", getLevelNum()));
            myTutorialStep = level.getObject("tutorial");
            myBirds = level.getObject("birds");
            JsonSerializer.Array items = level.getArray("entities");
            // A missing "entities" array loads nothing.
            for (int i = 0; items != null && i < items.size(); i++)
                loadEntity(items.getItem(i));
            // This overwrites the "z" values read from the file with layer and order values.
            // buildGraph then collects the spots again in layer order.
            updateZOrder();
            buildGraph();
        }

        private void loadEntity(JsonSerializer item)
        {
            // A "spot" field decides the kind of entity. Otherwise it is built from "animator",
            // with an optional sequence.
            EditablePart e = item.has("spot")
                ? createEntityForSpot(item.getInt("spot", 0))
                : createEntityForAnimator(item.getStr("animator"), item.has("sequence") ? item.getStr("sequence") : null, null, SequenceSwitchType.Normal);
            // The name override replaces the name that creation gave, so dot owners below use it.
            if (item.has("name"))
                e.getComponent<NameComponent>(NameComponent.Key).SetName(item.getStr("name"));

            EntityObjectLink link = e.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            link.X = item.getFloat("x", 0f);
            link.Y = item.getFloat("y", 0f);
            link.Z = item.getFloat("z", 0f);
            link.SetScale(item.getFloat("sx", 1f), item.getFloat("sy", 1f));
            // Out-of-range layers are clamped. With 4 layers, 7 becomes 3 and -1 becomes 0.
            addEntity(Mathf.Clamp(item.getInt("layer", 0), 0, layers().Length - 1), e);
            if (item.has("lx"))
            {
                LabelData label = e.getComponent<LabelData>(GameContext.Entities.createComponent<LabelData>(typeof(LabelData)));
                label.setScaleX(item.getFloat("lx", 1f));
                label.setScaleY(item.getFloat("ly", 1f));
            }

            // Stored after addEntity, because addEntity's removeEntity step would erase it. Any
            // one unit key keeps the whole item.
            foreach (string key in ourUnitKeys)
                if (item.has(key))
                    myEntityData[e] = item;

            JsonSerializer.Array dotItems = item.getArray("dots");
            if (dotItems == null)
                return;
            // Animated entities already carry a DotComponent from createEntityForAnimator.
            DotComponent dots = e.getComponent<DotComponent>(GameContext.Entities.createComponent<DotComponent>(typeof(DotComponent)));
            for (int i = 0; i < dotItems.size(); i++)
            {
                JsonSerializer d = dotItems.getItem(i);
                Dot dot = new Dot();
                // Ids are not stored in the file. Each load takes fresh ids from GameContext.
                dot.myId = GameContext.nextDotId();
                dot.myOwner = e.getComponent<NameComponent>(NameComponent.Key).getName();
                dot.myData = d.getStr("data");
                dot.myPosition = new Vector3(d.getFloat("x", 0f), d.getFloat("y", 0f), d.getFloat("z", 0f));
                dot.myAngle = d.getFloat("angle", 0f);
                dot.myIsLocalDot = !d.getBool("global", false);
                dot.myIsVisibleInEditor = !d.getBool("hidden", false);
                dots.addDot(dot);
            }
        }

        /// <summary>
        /// Destroys every entity of the level and its object (used when the level is unloaded).
        /// </summary>
        public void destroyEntities()
        {
            // Destroys each entity's object and removes the entity, then empties the lists. The
            // lists and the layer parent objects themselves stay in place.
            foreach (List<EditablePart> list in layers())
            {
                foreach (EditablePart e in list)
                {
                    EntityObjectLink link = e.getComponent<EntityObjectLink>(EntityObjectLink.Key);
                    if (link != null && link.getObject() != null)
                        link.getObject().destroy();
                    GameContext.Entities.removeEntity(e);
                }
                list.Clear();
            }
            mySpots.clear();
            myEntityData.Clear();
        }
    }
}
