/*
 * Runs an editor for composite mesh animations. It builds one root entity that owns the main
 * MeshAnimator and one editable entity per part, then keeps three structures in step: the parts
 * list, the ordered partNames list and the partsByName map. Transforms move between part objects
 * and their EntityObjectLink in both directions, and SyncTransforms pulls object poses into the
 * links. Before the frame changes or the animator is saved, StoreCurrentFrame writes the current
 * pose into the keyframes of the current sequence or of its per-camera sequences. LoadAnimator
 * must run first, because it creates the root and sets the animator field that most other methods
 * read.
 */
using System.Collections.Generic;
using ni.animation;
using ni.serialization;
using ni.utils.math;
using UnityEngine;
using ni.animation.mesh;
using ni.ui;
using ni.events;
using ni.game.based;
using ni.game.logic;
using ni.utils.str;
using System;
using System.IO;

namespace Components{
/// <summary>
/// Edits one animator at a time; ClearParts tears down every entity and the animator so
/// LoadAnimator can build the next one.
/// </summary>
public class MeshAnimatorEditor: SpotBuilder.EditorBase {
	// ----------------------------- | settings | -----------------------------
	private ComponentStack.EditableObject host;
	
	// ------------------------------ | holds: | -------------------------------

	public Events.EditablePart RootPart;
	/// <summary>
	/// Entities for the non-root parts only; the root is held in RootPart, while partNames and
	/// partsByName also hold it under MainPartName.
	/// </summary>
	private readonly List<Events.EditablePart> parts = new List<Events.EditablePart>();
	/// <summary>
	/// Category written on save when the caller passes none; loads replace it with the registry's
	/// category for the loaded name.
	/// </summary>
	private string category = "<No category>";
	/// <summary>
	/// Selection order matters only for GetActivePart and SetPartType, which act only when exactly
	/// one part is selected.
	/// </summary>
	private readonly List<Events.EditablePart> selectedParts = new List<Events.EditablePart>();

	/// <summary>
	/// Set by CreateRootEntity and cleared by ClearParts; methods that read it without a null check
	/// need a loaded animator.
	/// </summary>
	private ni.animation.mesh.MeshAnimator animator;

	/// <summary>
	/// -1 means no frame is chosen, which makes HasValidFrame false so StoreCurrentFrame writes
	/// nothing.
	/// </summary>
	private int frameIndex = -1;

	/// <summary>
	/// Name saved under "base"; a composite load falls back to the loaded name when the stored
	/// value is empty.
	/// </summary>
	public ni.utils.str.Str BaseName = ni.utils.str.Str.Empty;
	
	/// <summary>
	/// Depth order of part names, MainPartName included; updatePartsZ turns each position into a z
	/// offset from the main part.
	/// </summary>
	private readonly List<Str> partNames = new List<Str>();
	private readonly BehaviourTree.ColorStackMap<Str, Events.EditablePart> partsByName = new BehaviourTree.ColorStackMap<Str, Events.EditablePart>();

	/// <summary>
	/// Listens for mouse clicks for the editor's lifetime; the added handler unregisters the
	/// listener when the editor's handlers run on teardown.
	/// </summary>
	public MeshAnimatorEditor (ni.events.HookHandler handler = null): base(handler) {
		IListenerHolder listener = A.GameContext.EventBus.registerListener<ni.ui.MouseClickEvent>(OnMouseClick);
		addHandler(new ni.events.HookHandler(() => listener.unlisten()), null);
	}

	public ni.animation.mesh.MeshAnimator GetAnimator() {
		return animator;
	}
	
	public ComponentStack.EditableObject GetHost() {
		return host;
	}

	public void SetHost(ComponentStack.EditableObject value) {
		host = value;
	}

	public int GetFrameIndex() {
		return frameIndex;
	}
	
	public void SetFrameIndex(int value) {
		frameIndex = value;
	}
	
	public List<Str> GetPartNames() {
		return partNames;
	}

	/// <summary>
	/// Example: "Hero" gives "Assets/Resources/Common/Animation/custom/HeroMA.txt"; SaveAnimator
	/// writes to this path.
	/// </summary>
	public static string GetAnimationPath(string name) {
		return "Assets/Resources/Common/Animation/custom/" + name + "MA.txt";
	}

	public bool HasRootPart() {
		return RootPart != null;
	}
	
	/// <summary>
	/// Needs both a chosen frame and a host that accepts the frame index, so with no host this is
	/// always false.
	/// </summary>
	public bool HasValidFrame() {
		if (GetFrameIndex() == -1 || host == null) {
			return false;
		}
		return host.IsFrameValid(GetFrameIndex());
	}
	
	/// <summary>
	/// Gives the z a part would get if appended after the last name, matching updatePartsZ.
	/// Example: names [A, Main, B] give mainIndex 1 and Count 3, so z = -0.0002.
	/// </summary>
	private float GetNewPartZ() {
		int mainIndex = partNames.IndexOf(MainPartName);
		return -PartZStep * (partNames.Count - mainIndex);
	}

	/// <summary>
	/// With no selection or several selected parts this falls back to the root.
	/// </summary>
	public LevelLayers.EntityBase GetActivePart() {
		if (selectedParts.Count == 1) {
			return selectedParts[0];
		}
		return RootPart;
	}

	public Events.EditablePart FindPart(Str name) {
		return partsByName.get(name);
	}
	
	/// <summary>
	/// Adds a key for the named part at the given frame to the animator sequence behind each object
	/// in the host's sequences panel. A sequence with cameras gets one key per non-null camera
	/// slot; bindSequence tags that key with the sequence name and camera index, but only on this
	/// path. With addToObjects the same key instance is also added to the panel object's own
	/// sequence, and on the camera path the object is cast to CameraHostObject to reach the slot.
	/// </summary>
	public void InsertKeyFrames(Str name, BaseObject source, int frame, bool addToObjects = false, bool bindSequence = false) {
		if (host == null) {
			return;
		}

		List<ComponentStack.ObjectPart> objects = host.GetSequencesPanel().GetObjects();
		LevelLayers.EntityBase part = partsByName.get(name);

		for (int i=0; i<objects.Count; ++i) {
			Sequence sequence = animator.getSequence(objects[i].GetSequenceName());
			
			if (sequence.myCameras != null) {
				for (int camera = 0; camera < sequence.myCameras.size(); ++camera) {
					if (sequence.myCameras.get(camera) != null) {
						KeyFrame keyFrame = LevelLayers.KeyFrameFactory.Create(name, part, frame);
						if (bindSequence) {
							keyFrame.mySequence = objects[i].GetSequenceName();
							keyFrame.myCamera = camera;
						}
						LevelLayers.KeyFrameFactory.AddToSequence(keyFrame, sequence.myCameras.get(camera));
						if (addToObjects) {
							LevelLayers.KeyFrameFactory.AddToSequence(keyFrame, ((ComponentStack.CameraHostObject)objects[i]).GetObjects()[camera].GetSequence());
						}
					}
				}
			} else {
				KeyFrame keyFrame = LevelLayers.KeyFrameFactory.Create(name, part, frame);
				LevelLayers.KeyFrameFactory.AddToSequence(keyFrame, sequence);
				if (addToObjects) {
					LevelLayers.KeyFrameFactory.AddToSequence(keyFrame, objects[i].GetSequence());
				}
			}
		}
	}

	/// <summary>
	/// With cameras and showAllCameras set, every non-null camera sequence is keyed with its index;
	/// otherwise only the current sequence is keyed.
	/// </summary>
	public void KeyAllParts(int frame) {
		if (animator != null) {
			bool allCameras = false;

			if (host != null) {
				allCameras = host.GetSequencesPanel().showAllCameras;
			}
			
			Sequence sequence = animator.getSequence(animator.getCurrentSequenceName(false));
			
			if (sequence.myCameras == null ||  !allCameras) {
				KeySequenceParts(frame, animator.getCurrentSequence(), -1);
				return;
			}
			
			for (int camera=0; camera<sequence.myCameras.size(); ++camera) {
				if (sequence.myCameras.get(camera) != null) {
					KeySequenceParts(frame, sequence.myCameras.get(camera), camera);
				}
			}
		}
	}
	
	/// <summary>
	/// Adds a key for every animator part at the given frame. When a camera index is given, a key
	/// is tagged with that camera only if the part's own animator has a sequence in that camera
	/// slot.
	/// </summary>
	private void KeySequenceParts(int frame, Sequence sequence, int camera = -1) {
		List<SequencePart> sequenceParts = animator.getParts();
		
		for (int i=0; i<sequenceParts.Count; ++i) {
			Str partName = sequenceParts[i].mySequenceName;

			KeyFrame keyFrame = LevelLayers.KeyFrameFactory.Create(partName, partsByName.get(partName), frame);

			if (camera != -1) {
				MeshAnimator partAnimator = sequenceParts[i].mySequencePart as MeshAnimator;
				if (partAnimator != null) {
					Sequence partSequence = partAnimator.getSequence(partAnimator.getCurrentSequenceName(false));
					if (partSequence.myCameras != null && partSequence.myCameras.get(camera) != null) {
						keyFrame.myCamera = camera;
					}
				}
			}
			
			LevelLayers.KeyFrameFactory.AddToSequence(keyFrame, sequence);
		}
	}

	/// <summary>
	/// Writes the pose of every part into keys at frameIndex. Links are synced from the live
	/// transforms first, so the keys take what is on screen. Without showAllCameras, a camera
	/// sequence writes to the slot at animator.getCameraIndex() and falls back to the container
	/// sequence when that slot is null.
	/// </summary>
	private void StoreCurrentFrame() {
		if (!HasValidFrame()) {
			return;
		}

		bool allCameras = false;
		
		if (host != null) {
			allCameras = host.GetSequencesPanel().showAllCameras;
		}
		
		SyncTransforms();
		
		List<SequencePart> sequenceParts = animator.getParts();
		Sequence sequence = animator.getSequence(animator.getCurrentSequenceName(false));
		
		if (sequence.myCameras == null || !allCameras) {
			if (sequence.myCameras != null) {
				int cameraIndex = animator.getCameraIndex();
				
				if (sequence.myCameras.get(cameraIndex) != null) {
					sequence = sequence.myCameras.get(cameraIndex);
				}
			}
			StoreKeyFrames(sequenceParts, sequence, -1);
			return;
		}
		
		for (int camera=0; camera<sequence.myCameras.size(); ++camera) {
			if (sequence.myCameras.get(camera) != null) {
				StoreKeyFrames(sequenceParts, sequence.myCameras.get(camera), camera);
			}
		}
	}

	/// <summary>
	/// For each part, existing keys at the current frame are cleared of tween parameters and
	/// refilled; when none exist a new key is created, and a keyframe list of capacity 8 is made if
	/// the sequence has none. The camera tag goes onto the last key handled for that part. The
	/// found buffer is reused, so it is cleared at the end of each pass.
	/// </summary>
	private void StoreKeyFrames(List<SequencePart> sequenceParts, Sequence sequence, int camera = -1) {
		BehaviourTree.FixedSizeList<KeyFrame> found = new BehaviourTree.FixedSizeList<KeyFrame>(8);
		KeyFrame keyFrame = null;
		
		for (int i=0; i<sequenceParts.Count; ++i) {
			Str partName = sequenceParts[i].mySequenceName;
			
			sequence.loadKeyFrames(GetFrameIndex(), partName, found);
			
			if (found.IsEmpty()) {
				keyFrame = LevelLayers.KeyFrameFactory.Create(partName, partsByName.get(partName), GetFrameIndex());
				
				if (sequence.myKeyFrames == null) {
					sequence.myKeyFrames = new BehaviourTree.FixedSizeList<KeyFrame>(8);
				}
				sequence.myKeyFrames.put(keyFrame);
			} else {
				for (int j=0; j<found.size(); ++j) {
					keyFrame = found.get(j);
					
					keyFrame.clearTweenParameters();
					
					LevelLayers.KeyFrameFactory.Fill(keyFrame, partName, partsByName.get(partName), GetFrameIndex());
				}
			}
			
			if (camera != -1) {
				MeshAnimator partAnimator = sequenceParts[i].mySequencePart as MeshAnimator;
				if (partAnimator != null) {
					Sequence partSequence = partAnimator.getSequence(partAnimator.getCurrentSequenceName(false));
					if (partSequence.myCameras != null && keyFrame != null && partSequence.myCameras.get(camera) != null) {
						keyFrame.myCamera = camera;
					}
				}
			}
			
			// Reset after each part, so the next part's loadKeyFrames sees the keys just written.
			animator._resetKeyFrames(sequence);
			
			found.clear();
		}
	}

	/// <summary>
	/// Gives frame-0 keys for every part to each sequence, or camera slot, that has no keyframe
	/// list at all; sequences that already have keys stay untouched. Keys are tagged with the
	/// sequence name and a camera index.
	/// </summary>
	private void CreateMissingKeyFrames(List<SequencePart> sequenceParts) {
		BehaviourTree.FixedSizeList<Str> sequenceNames = animator.getSequences();
		
		for (int s=0; s<sequenceNames.size(); ++s) {
	    	Sequence sequence = animator.getSequence(sequenceNames.get(s));
	    	
			if (sequence.myCameras != null) {
		    	for (int camera=0; camera<sequence.myCameras.size(); ++camera) {
		    		if (sequence.myCameras.get(camera) != null  &&  sequence.myCameras.get(camera).myKeyFrames == null) {
						for (int i=0; i<sequenceParts.Count; ++i) {
							KeyFrame keyFrame = LevelLayers.KeyFrameFactory.Create(sequenceParts[i].mySequenceName, partsByName.get(sequenceParts[i].mySequenceName), 0);
							keyFrame.mySequence = sequenceNames.get(s);
							keyFrame.myCamera = camera;
							LevelLayers.KeyFrameFactory.AddToSequence(keyFrame, sequence.myCameras.get(camera));
						}
		    		}
		    	}
			} else if (sequence.myKeyFrames == null) {
				for (int i=0; i<sequenceParts.Count; ++i) {
					KeyFrame keyFrame = LevelLayers.KeyFrameFactory.Create(sequenceParts[i].mySequenceName, partsByName.get(sequenceParts[i].mySequenceName), 0);
					keyFrame.mySequence = sequenceNames.get(s);
					keyFrame.myCamera = 6;
					LevelLayers.KeyFrameFactory.AddToSequence(keyFrame, sequence);
				}
			}
		}
	}
	
	/// <summary>
	/// Acts on the animator's current sequence only; other sequences keep their keys at that frame.
	/// </summary>
	public void RemoveKeyFrames(int frame) {
		if (animator != null) {
	        animator.getCurrentSequence().removeKeyFrames(frame);
	    }
	}
	
	/// <summary>
	/// Base entity for any part. AnimationComponent and PartRendererRef are added by the callers.
	/// </summary>
	private static Events.EditablePart CreateEntity() {
		Events.EditablePart entity = (Events.EditablePart)A.GameContext.Entities.createEntity();
		
		entity.addComponent(A.GameContext.Entities.createComponent<MaterialComponent>(typeof(MaterialComponent)));
		entity.addComponent(A.GameContext.Entities.createComponent<LabelData>(typeof(LabelData)));
		entity.addComponent(A.GameContext.Entities.createComponent<LayerData>(typeof(LayerData)));
		entity.addComponent(A.GameContext.Entities.createComponent<EntityObjectLink>(typeof(EntityObjectLink)));
		entity.addComponent(A.GameContext.Entities.createComponent<SelectionComponent>(typeof(SelectionComponent)));
		entity.addComponent(A.GameContext.Entities.createComponent<UnitComponent>(typeof(UnitComponent)));
		entity.addComponent(A.GameContext.Entities.createComponent<VisibilityComponent>(typeof(VisibilityComponent)));
		entity.addComponent(A.GameContext.Entities.createComponent<NameComponent>(typeof(NameComponent)));
		
		return entity;
	}
	
	/// <summary>
	/// Loads the animator resource by name, links it to the entity and gives it an UpdateComponent.
	/// It is marked composite and switched to its default sequence. This is the only place that
	/// sets the animator field.
	/// </summary>
	private Events.EditablePart CreateRootEntity(Str name) {
		Events.EditablePart entity = CreateEntity();
		AnimationComponent animation = entity.getComponent<AnimationComponent>(A.GameContext.Entities.createComponent<AnimationComponent>(typeof(AnimationComponent)));
		animation.SetAnimator((ni.animation.mesh.MeshAnimator) AnimatorRegistry.createFromResource(name, true, false, false));
		
		entity.getComponent<PartRendererRef>(A.GameContext.Entities.createComponent<PartRendererRef>(typeof(PartRendererRef))).renderer = animation.getAnimator().rendererHolder;
		animator = animation.getAnimator();
		animator.setEntity(entity.addComponent(A.GameContext.Entities.createComponent<UpdateComponent>(typeof(UpdateComponent))));
		animator._sys_setComposite(true);
		animator.setSequence(animator.getDefaultSequence(), SequenceSwitchType.Normal);

		// The root link points at the animator itself, so moving the root link moves the whole
		// composite.
		entity.getComponent<EntityObjectLink>(EntityObjectLink.Key).SetObject(animator);
		
		A.GameContext.Entities.addEntity(entity);
		
		return entity;
	}

	/// <summary>
	/// Returns null unless a root exists. The new part gets its own animator loaded from fileName,
	/// with autoplay off and a collider only when a host is set. If the name is taken, suffixes are
	/// tried on the original name, so with "arm" and "arm0" taken the part becomes "arm1". At the
	/// mouse the part gets the world point and the z from GetNewPartZ; otherwise it sits at the
	/// origin.
	/// </summary>
	public LevelLayers.EntityBase AddPart(Str fileName, Str partName, PartTypeEnum partType, bool atMouse = true) {
		if (RootPart != null) {
			Events.EditablePart part = CreateEntity();
	        EntityObjectLink link = part.getComponent<EntityObjectLink>(EntityObjectLink.Key);
	
	        AnimationComponent animation = part.getComponent<AnimationComponent>(A.GameContext.Entities.createComponent<AnimationComponent>(typeof(AnimationComponent)));
	        animation.autoPlay = false;
	        animation.SetAnimator((ni.animation.mesh.MeshAnimator) AnimatorRegistry.createFromResource(fileName, true, false, false));

	        part.getComponent<PartRendererRef>(A.GameContext.Entities.createComponent<PartRendererRef>(typeof(PartRendererRef))).renderer = animation.getAnimator().rendererHolder;

	        link.SetObject(animation.getAnimator());
	        link.isEditable = true;
			
			MeshAnimator partAnimator = animation.getAnimator();
			
	        A.GameContext.Entities.addEntity(part);
			
	        if (host != null) {
				partAnimator.addCollider(null);
			}

	        partAnimator.setSequence(partAnimator.getDefaultSequence(), SequenceSwitchType.Normal);

       		string uniqueName = partName.String;
       		int suffix = 0;
       		// Uniqueness is checked against the animator's part names, not partsByName.
       		while (animator.getPart(Str.create(uniqueName)) != null) {
       			uniqueName = partName.String + suffix++;
       		}

       		partName = Str.create(uniqueName);
			
			part.getComponent<NameComponent>(NameComponent.Key).SetName(partName);

			Vector3 position = Vector3.zero;
			if (atMouse) {
				Vector3 mousePoint = WindowManager.getMousePoint();
				mousePoint = A.GameContext.getCamera().ScreenToWorldPoint(mousePoint);
				position = new Vector3(mousePoint.x, mousePoint.y, GetNewPartZ());
			}
	        
			link.setPosition(position);

			animator.addPart(partName, partAnimator, position, partType, true);
			
			UpdatePartParams(part, true);

			// All three collections get the new part, in step with AddExistingPart and the removal
			// paths.
			parts.Add(part);
			partNames.Add(partName);
			partsByName.add(partName, part);

			return part;
		}
		
		return null;
	}

	/// <summary>
	/// Wraps a part already inside the loaded animator. Only MeshAnimator parts get an
	/// AnimationComponent, tech parts get their alpha and shader refreshed, and the link copies the
	/// part's local transform and starts non-editable.
	/// </summary>
	private void AddExistingPart(SequencePart sequencePart) {
		Events.EditablePart part = CreateEntity();
		
		// Checks the exact type or a subclass of MeshAnimator.
		if (sequencePart.mySequencePart.GetType().IsSubclassOf(typeof(MeshAnimator)) || sequencePart.mySequencePart.GetType() == typeof(MeshAnimator)) {
			AnimationComponent animation = part.getComponent<AnimationComponent>(A.GameContext.Entities.createComponent<AnimationComponent>(typeof(AnimationComponent)));
			animation.autoPlay = false;
			animation.SetAnimator(sequencePart.mySequencePart as MeshAnimator);
		}
		
		part.getComponent<PartRendererRef>(A.GameContext.Entities.createComponent<PartRendererRef>(typeof(PartRendererRef))).renderer = sequencePart.mySequencePart.rendererHolder;
		if (BaseObject.isTechPartType(sequencePart.mySequencePart.PartType)) {
			sequencePart.mySequencePart.rendererHolder.setAlpha(100.0f);
			sequencePart.mySequencePart.rendererHolder.updateShader();
		}
				
		part.getComponent<NameComponent>(NameComponent.Key).SetName(sequencePart.mySequenceName);
				
		EntityObjectLink link = part.getComponent<EntityObjectLink>(EntityObjectLink.Key);
		link.SetObject(sequencePart.mySequencePart);
		link.setPosition(sequencePart.mySequencePart.transform.localPosition);
		
		Vector3 scale = sequencePart.mySequencePart.transform.localScale;
		link.SetRotation(EntityObjectLink.NormalizeAngle(sequencePart.mySequencePart.transform.localEulerAngles.z));
		link.SetRotationY(EntityObjectLink.NormalizeAngle(sequencePart.mySequencePart.transform.localEulerAngles.y));
				
		link.SetScale(scale.x, scale.y);
		link.isEditable = false;

		A.GameContext.Entities.addEntity(part);

		parts.Add(part);
		partNames.Add(sequencePart.mySequenceName);

		partsByName.add(sequencePart.mySequenceName, part);

		UpdatePartParams(part, true);
	}
	
	private void UpdatePartParams(Events.EditablePart part, bool active = true) {
	}
	
	/// <summary>
	/// Clears the current selection without notifying, so only the attach notifies.
	/// </summary>
	public void SelectPart(Events.EditablePart part) {
		DeselectAll(false);
		AttachPart(part, true);
	}

	/// <summary>
	/// The link is loaded from the object's current transform before it becomes editable, so the
	/// link's values and the object agree when editing starts.
	/// </summary>
	public void AttachPart(Events.EditablePart part, bool notify = true) {
		selectedParts.Add(part);
		LevelLayers.SelectionVisuals.SetSelectorVisible(part, true, null);
		
		EntityObjectLink link = part.getComponent<EntityObjectLink>(EntityObjectLink.Key);
		link.setPosition(link.getObject().transform.localPosition);
		
		Vector3 scale = link.getObject().transform.localScale;
		link.SetRotation(EntityObjectLink.NormalizeAngle(link.getObject().transform.localEulerAngles.z));
		link.SetRotationY(EntityObjectLink.NormalizeAngle(link.getObject().transform.localEulerAngles.y));
		link.SetScale(scale.x, scale.y);
		
		link.isEditable = true;
	
		if (notify) {
			NotifyChanged();
		}
	}
	
	public bool IsSelected(Events.EditablePart part) {
		return selectedParts.Contains(part);
	}

	public void DetachPart(Events.EditablePart part, bool notify = true) {
		LevelLayers.SelectionVisuals.SetSelectorVisible(part, false, null);
		selectedParts.Remove(part);
		part.getComponent<EntityObjectLink>(EntityObjectLink.Key).isEditable = false;
		
		if (notify) {
			NotifyChanged();
		}
	}
	
	
	// ======
	

	public void DeselectAll(bool notify = true) {
		for (int i=0; i<selectedParts.Count; ++i) {
			Events.EditablePart part = selectedParts[i];
			LevelLayers.SelectionVisuals.SetSelectorVisible(part, false, null);
			part.getComponent<EntityObjectLink>(EntityObjectLink.Key).isEditable = false;
		}
		selectedParts.Clear();
		
		for (int i=0; i<parts.Count; ++i) {
			parts[i].getComponent<EntityObjectLink>(EntityObjectLink.Key).isEditable = false;
		}
		
		if (notify) {
			NotifyChanged();
		}	
	}

	/// <summary>
	/// Puts the root at z 0 and spaces parts by PartZStep in partNames order: names before Main get
	/// positive z and names after it get negative z. Example: [A, Main, B] gives A 0.0001, Main 0
	/// and B -0.0001. Indexing relies on MainPartName being present in partNames.
	/// </summary>
	public void updatePartsZ() {
		DeselectAll(true);
		
		int mainIndex = partNames.IndexOf(MainPartName);
		
		animator.transform.localPosition = new Vector3(animator.transform.localPosition.x, animator.transform.localPosition.y, 0.0f);
		
		for (int i=mainIndex-1; i>=0; --i) {
			BaseObject partObject = partsByName.get(partNames[i]).getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject();
			
			Vector3 position = new Vector3(partObject.transform.localPosition.x, partObject.transform.localPosition.y, PartZStep * (mainIndex - i));
			
			partObject.transform.localPosition = position;
		}
		for (int i=mainIndex; i<partNames.Count; ++i) {
			BaseObject partObject = partsByName.get(partNames[i]).getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject();
			
			Vector3 position = new Vector3(partObject.transform.localPosition.x, partObject.transform.localPosition.y, -PartZStep * (i - mainIndex));
			
			partObject.transform.localPosition = position;
		}
	}

	/// <summary>
	/// The comparer sorts by descending z, the reverse of updatePartsZ's assignment, so list order
	/// again follows depth.
	/// </summary>
	public void SortPartNames() {
		partNames.Sort(ComparePartsByZ);
	}
	
	/// <summary>
	/// Ctrl+S saves under the text in the host's name bar, so it needs a host; key handling for the
	/// selection runs on every key either way.
	/// </summary>
	public void OnKeyDown(KeyDownEvent keyEvent) {
		switch (keyEvent.myKeyCode) {
			case  KeyCode.S: if (A.GameContext.Ui.isAnyControlPressed()) {
				SaveAnimator(Str.create(host.nameBar.nameInput.getText()), category, true);
			} break;
		}
		HandleSelectionKeys(keyEvent);
	}

	private void HandleSelectionKeys(KeyDownEvent keyEvent) {
		if (A.GameContext.isInputBlocked) {
			return;
		}
		
		// Goes over a copy: Delete takes the part out of selectedParts, and updatePartsZ empties it.
		Events.EditablePart[] selection = selectedParts.ToArray();
		for (int i=selectedParts.Count-1; i>=0; --i) {
			HandlePartKey(keyEvent, selection[i]);
		}
	}
	/// <summary>
	/// Arrow keys move by 0.01, or 0.1 with Shift, and refresh the host's transform fields. Delete
	/// detaches the part, destroys its object, removes it from the animator, the entity store and
	/// all three collections, then restacks z and fires PartRemovedEvent.
	/// </summary>
	private void HandlePartKey(KeyDownEvent keyEvent, Events.EditablePart part) {
		KeyCode keyCode = keyEvent.myKeyCode;
		
		switch (keyCode) {
			case  KeyCode.UpArrow: {
				MovePart(part, A.GameContext.Ui.isAnyShiftPressed(), 0, 0.01f);
				host.updateTransformProperty();
			} break;
			
			case  KeyCode.DownArrow: {
				MovePart(part, A.GameContext.Ui.isAnyShiftPressed(), 0, -0.01f);
				host.updateTransformProperty();
			} break;
			
			case  KeyCode.LeftArrow: {
				MovePart(part, A.GameContext.Ui.isAnyShiftPressed(), -0.01f, 0);	
				host.updateTransformProperty();
			} break;
			
			case  KeyCode.RightArrow: {
				MovePart(part, A.GameContext.Ui.isAnyShiftPressed(), 0.01f, 0);	
				host.updateTransformProperty();
			} break;

			case KeyCode.Delete: {
				// Notifies here only for a single selection; updatePartsZ later deselects
				// everything and notifies anyway.
				DetachPart(part, selectedParts.Count == 1);
				
				EntityObjectLink link = part.getComponent<EntityObjectLink>(EntityObjectLink.Key);
				link.getObject().destroy();
				
				animator.removePart(link.getObject());
				
		        Str name = part.getComponent<NameComponent>(NameComponent.Key).getName();
		        A.GameContext.Entities.removeEntity(part);
				
				parts.Remove(part);
				
				partNames.Remove(name);

				partsByName.Remove(name);
				
				updatePartsZ();
			
				A.GameContext.EventBus.fireEvent(new Events.PartRemovedEvent());
				
				NotifyChanged();
			} break;
		}
	}
	/// <summary>
	/// The link is switched on to be editable just for the move, so the change goes through the
	/// link to the object, and then goes back to what it was. Shift makes the step 10 times bigger.
	/// </summary>
	private void MovePart(LevelLayers.EntityBase part, bool fast, float offsetX, float offsetY) {
		if (fast) {
			offsetX *= 10.0f;
			offsetY *= 10.0f;
		}

		EntityObjectLink link = part.getComponent<EntityObjectLink>(EntityObjectLink.Key);
		bool editable = link.isEditable;
		link.isEditable = true;
			link.X += offsetX;
			link.Y += offsetY;
		link.isEditable = editable;
	}
	
	/// <summary>
	/// Only tech parts change: 0.5 alpha when active and 0.1 when not.
	/// </summary>
	public void SetPartsAlpha(bool active) {
		for (int i=0; i<parts.Count; ++i) {
			EntityObjectLink link = parts[i].getComponent<EntityObjectLink>(EntityObjectLink.Key);
			PartRendererRef renderer = parts[i].getComponent<PartRendererRef>(PartRendererRef.TypeId);
			 
			if (BaseObject.isTechPartType(link.getObject().PartType)) {
				if (active) {
					renderer.renderer.setAlpha(0.5f);
				} else {
					renderer.renderer.setAlpha(0.1f);
				}
				
				renderer.renderer.updateShader();
				
				UpdatePartParams(parts[i], active);
			}
		}
	}
	
	public void NotifyChanged() {
	}

	/// <summary>
	/// Destroys each part's object when it still has one and removes every part entity, the root
	/// entity and then the animator. frameIndex goes back to -1, so no later store writes into a
	/// missing animator.
	/// </summary>
	public void ClearParts() {
		for (int i=0; i<parts.Count; ++i) {
			LevelLayers.EntityBase part = parts[i];
			EntityObjectLink link = part.getComponent<EntityObjectLink>(EntityObjectLink.Key);
			if (link.getObject() != null) {
				link.getObject().destroy();
			}
			A.GameContext.Entities.removeEntity(part);
		}
		selectedParts.Clear();
		frameIndex = -1;
		parts.Clear();
		partNames.Clear();
		partsByName.Clear();
		
		if (RootPart != null) {
			A.GameContext.Entities.removeEntity(RootPart);
			RootPart = null;
		}
		
		if (animator != null) {
			animator.destroy();
			animator = null;
		}
	}
	
	
	// ======
	
	public void LoadAnimator(Str name) {
		if (HasRootPart()) {
			ClearParts();
			
			if (host != null) {
				host.GetSequencesPanel().Clear();
			}
		}
		
		JsonSerializer json = AnimatorRegistry.getJson(name);
		
    	if (json == null) {
			RootPart = CreateRootEntity(Str.create("_sys_"));
			
			RootPart.getComponent<NameComponent>(NameComponent.Key).SetName(MainPartName);
			
			partNames.Add(MainPartName);
			partsByName.add(MainPartName, RootPart);
		}
    	else if (json.getBool("composite", false)) {
    		BaseName = json.getStr("base");
			if (BaseName == Str.Empty) {
				BaseName = name;
			}
    		
			RootPart = CreateRootEntity(name);
			
			category = AnimatorRegistry.getCategory(name);
			
			RootPart.getComponent<NameComponent>(NameComponent.Key).SetName(MainPartName);
			
			partNames.Add(MainPartName);
			partsByName.add(MainPartName, RootPart);
			
			List<SequencePart> sequenceParts = animator.getParts();
			
    		for (int i=0; i<sequenceParts.Count; ++i) {
				SequencePart sequencePart = sequenceParts[i];
			
    			if (sequencePart.myIndependent) {
					AddExistingPart(sequencePart);
				}
			}
			
			// Runs after the parts are wrapped, because the keys are built from partsByName
			// entries.
			CreateMissingKeyFrames(sequenceParts);
			// The parts stand posed by the file's keys; their depth order follows.
			SortPartNames();
		} else {
			Debug.Log("create empty object with name: " + name + " and add as part object with name: "+ name + "\n");
			
			RootPart = CreateRootEntity(Str.create("_sys_"));
			
			BaseName = name;
			
			category = AnimatorRegistry.getCategory(name);
			
			RootPart.getComponent<NameComponent>(NameComponent.Key).SetName(MainPartName);
			
			partNames.Add(MainPartName);
			partsByName.add(MainPartName, RootPart);
			
			UpdatePartParams(RootPart, true);
			
			// Added at the origin because atMouse is false.
			AnimationComponent animation = AddPart(name, name, PartTypeEnum.normal, false).getComponent<AnimationComponent>(AnimationComponent.Key);
			animation.getAnimator().setSequence(animation.getAnimator().getDefaultSequence(), SequenceSwitchType.Normal);

			CopySequences(animator, animation.getAnimator());

			animator.setSequence(animator.getDefaultSequence(), SequenceSwitchType.Normal);

			CreateMissingKeyFrames(animator.getParts());
		}
        
		// The root link is put back at the origin for every branch.
		EntityObjectLink link = RootPart.getComponent<EntityObjectLink>(EntityObjectLink.Key);
		link.X = 0.0f;
		link.Y = 0.0f;

		// With a host, the editor view is prepared and the frame is moved to 0. Alpha for tech
		// parts comes from the "TechPartActive" preference, defaulting to true.
		if (host != null) {
			host.OnAnimatorLoaded();
			animator.forEachChildren<BaseObject>(DrawChildGizmos, false);
			
			animator.layout();
			
			SetFrame(0);

			NotifyChanged();

			SetPartsAlpha(LevelLayers.Preferences.getBool("TechPartActive", true));
			return;
		}
		
		SyncTransforms();
		
		StoreCurrentFrame();
	}
	
	
	
	/// <summary>
	/// Removes idle0 from the target first, then adds a shell for each source sequence: 30 fps with
	/// one empty frame, recording the source's frame count in myFramesCountForComposite. Example: a
	/// 12-frame "walk" becomes a 1-frame "walk" with a count of 12. Camera sequences are copied
	/// slot by slot into a list of capacity 8, and null slots stay null.
	/// </summary>
	private static void CopySequences(MeshAnimator target, MeshAnimator source) {
		target._sys_removeSequence(SystemStrings.str_idle0);
		BehaviourTree.FixedSizeList<Str> sequenceNames = source.getSequences();
		for (int i=0; i<sequenceNames.size(); ++i) {
			Str sequenceName = sequenceNames.get(i);
    		Sequence sequence = source.getSequence(sequenceName);
    		if (sequence.myCameras != null) {
    			Sequence copy = new Sequence();
    			copy.myCameras = new BehaviourTree.FixedSizeList<Sequence>(8);
    			
		    	for (int camera=0; camera<sequence.myCameras.size(); ++camera) {
		    		if (sequence.myCameras.get(camera) != null) {
		    			copy.myCameras.Set(camera, new Sequence());
		    			copy.myCameras.get(camera).myFPS = 30.0f;
		    			copy.myCameras.get(camera).myFrames = new Frame[1];
		    			copy.myCameras.get(camera).myFrames[0] = new Frame();
		    			if (sequence.myCameras.get(camera).myFrames != null) {
							copy.myCameras.get(camera).myFramesCountForComposite = sequence.myCameras.get(camera).myFrames.Length;
						}
		    		}
		    	}
		    	target._sys_addSequence(sequenceName, copy);
			} else {
    			Sequence copy = new Sequence();
    			copy.myFPS = 30.0f;
    			copy.myFrames = new Frame[1];
    			copy.myFrames[0] = new Frame();
    			if (sequence.myFrames != null) {
					copy.myFramesCountForComposite = sequence.myFrames.Length;
				}
		    	target._sys_addSequence(sequenceName, copy);
			}
		}
   	}
   	
	/// <summary>
	/// A camera sequence recurses once per slot, naming each "name/index", such as "walk/3"; null
	/// slots end at the null check. A leaf gets one placeholder frame with pivot 0.5, size 1 and
	/// UVs 0 to 1, the composite frame count when it is above 0, and a "keyframes" array when keys
	/// exist.
	/// </summary>
	private void SerializeSequence(AnimatorObjectSerializer objectSerializer, Sequence sequence, string __name) {
		if (sequence == null) {
			return;
		}
		
		if (sequence.myCameras != null) {
    		for (int camera=0; camera<sequence.myCameras.size(); ++camera) {
    			SerializeSequence(objectSerializer, sequence.myCameras.get(camera), __name + "/" + camera);
			}
			return;
		}
		
		AnimatorSequenceSerializer sequenceSerializer = new AnimatorSequenceSerializer(objectSerializer, __name, 30);
        objectSerializer.addSequence(sequenceSerializer);
        
        if (sequence.myFramesCountForComposite > 0) {
	        sequenceSerializer.setCompositeFrameCount(sequence.myFramesCountForComposite);
        }
        
        AnimatorFrameSerializer frameSerializer = new AnimatorFrameSerializer();
        frameSerializer.PX = 0.5f;
        frameSerializer.PY = 0.5f;
        frameSerializer.W = 1;
        frameSerializer.H = 1;
        frameSerializer.U = 0;
        frameSerializer.V = 0;
        frameSerializer.CU = 1;
        frameSerializer.CV = 1;
        sequenceSerializer.addFrame(frameSerializer);
        
		if (sequence.myKeyFrames != null && sequence.myKeyFrames.size() > 0) {
			JsonSerializer.Array keyFrames = sequenceSerializer.Serializer.addArray("keyframes", null);
			
			for (int i=0; i<sequence.myKeyFrames.size(); ++i) {
				JsonSerializer item = keyFrames.addItem();
				KeyFrame keyFrame = sequence.myKeyFrames.get(i);
				
				// The part reference is resolved against the current animator right before each
				// key is serialized.
				keyFrame.myPart = keyFrame.getPart(animator);
				
				keyFrame.serialize(item);
	        }
        }
	}
	
	
	/// <summary>
	/// First stores the current frame so the live pose is saved, then returns null if nothing is
	/// loaded. Only independent parts are written as part entries. When writing to file, an
	/// existing file at the path is logged and deleted, the file is written, and then the object is
	/// registered and the animations re-imported.
	/// </summary>
	public AnimatorObjectSerializer SaveAnimator(Str name, string category = null, bool isNeedWriteToFile = true) {
		StoreCurrentFrame();

		if (RootPart == null) {
			return null;
		}

		if (category == null) {
			category = this.category;
		}

		AnimatorSerializer serializer = new AnimatorSerializer(Str.Empty, AnimatorType.meshAnimator);
		
		AnimatorObjectSerializer objectSerializer = new AnimatorObjectSerializer(name, category, true, false);
		serializer.addObject(objectSerializer);

		BehaviourTree.FixedSizeList<Str> sequenceNames = animator.getSequences();
    	for (int i=0; i<sequenceNames.size(); ++i) {
    		Str sequenceName = sequenceNames.get(i);
    		Sequence sequence = animator.getSequence(sequenceName);

			SerializeSequence(objectSerializer, sequence, sequenceName.String);
		}
		
		objectSerializer.Serializer.add("base", BaseName);
		
        List<SequencePart> sequenceParts = animator.getParts();
        for (int i=0; i<sequenceParts.Count; ++i) {
        	SequencePart sequencePart = sequenceParts[i];
        	
        	if (sequencePart.myIndependent) {
        		AnimatorPartSerializer partSerializer = new AnimatorPartSerializer(sequencePart.mySequencePart.getName().String, sequencePart.mySequenceName.String, sequencePart.mySequencePart.PartType);
        		
        		objectSerializer.addPart(partSerializer);
        	}
        }

        if (isNeedWriteToFile) {
			string __path = GetAnimationPath(name.String);

			if (File.Exists(__path)) {
	            Debug.LogError("file " + __path + " already exists");
				File.Delete(__path);
			}

			serializer.writeToFile(__path, true);

			// These keys are added after writeToFile, for the registration call that follows.
			objectSerializer.Serializer.add("ver", "1.0");
			objectSerializer.Serializer.add("format", "meshAnimator");
			// Copies whatever the serializer holds under "t" into "category", with an empty string
			// as the default.
			objectSerializer.Serializer.add("category", objectSerializer.Serializer.getString("t", ""));
			AnimatorRegistry.registerNewObject(objectSerializer.Serializer, null, false);
			AnimatorImporter.importAnimation(false);
		}
		
		return objectSerializer;
	}
	
	/// <summary>
	/// Order matters: parts are cleared while the edit scene still exists, then edit mode is left,
	/// the previous level or window is loaded, and the editor destroys itself.
	/// </summary>
	public void Exit() {
		DeselectAll(false);
		ClearParts();
		LevelLayers.SceneUtil.Cleanup();
		A.GameContext.setEditMode(false);
		A.GameContext.Levels.loadLevelOrWindow(A.GameContext.Levels.getPreviousStatePath(), 0);
		destroy();
	}
	
	/// <summary>
	/// Pulls each part object's local position, z and y rotation, and x and y scale into its link;
	/// the root is not in parts and is skipped.
	/// </summary>
	private void SyncTransforms () {
		for (int i=0; i<parts.Count; ++i) {
			EntityObjectLink link = parts[i].getComponent<EntityObjectLink>(EntityObjectLink.Key);
			link.setPosition(link.getObject().transform.localPosition);

			Vector3 scale = link.getObject().transform.localScale;
			link.SetRotation(EntityObjectLink.NormalizeAngle(link.getObject().transform.localEulerAngles.z));
			link.SetRotationY(EntityObjectLink.NormalizeAngle(link.getObject().transform.localEulerAngles.y));
			link.SetScale(scale.x, scale.y);
		}
	}

	/// <summary>
	/// Stores the current pose at the old frame before frameIndex changes, so edits land on the
	/// frame they were made on. Then the animator jumps to the new frame and the links are
	/// refreshed from the new pose.
	/// </summary>
	public void SetFrame(int frame) {
		if (animator != null) {
			StoreCurrentFrame();
			
			frameIndex = frame;
			
			animator.getEntity().getComponent<UpdateComponent>(UpdateComponent.TypeId).SetDirty(true);

			animator.setFrame(frame);
		
			SyncTransforms();

			if (host != null) {
				A.GameContext.EventBus.fireEvent(new Events.FrameChangedEvent());
			}
		}
	}

	/// <summary>
	/// Lets child editors flush the current pose into keys.
	/// </summary>
	public void ChildCallback() {
		StoreCurrentFrame();
	}
	
	// create new sequence
	public void AddSequence(string name, bool isNeedFrames = true /* for camera */) {
		Str __name = Str.create(name);

		Sequence sequence = null;
		
		if (isNeedFrames) {
	    	sequence = new Sequence();
	    	sequence.myCameras = new BehaviourTree.FixedSizeList<Sequence>(8);
			for (int i=0; i<8; ++i) {
		    	sequence.myCameras.Set(i, CreateSingleFrameSequence());
			}
	    	animator._sys_addSequence(__name, sequence);
		}
		else {
	    	sequence = CreateSingleFrameSequence();
	    	animator._sys_addSequence(__name, sequence);
		}

   		List<SequencePart> sequenceParts = animator.getParts();
   		for (int i=0; i<sequenceParts.Count; ++i) {
    		Str partName = sequenceParts[i].mySequenceName;
			LevelLayers.KeyFrameFactory.AddToSequence(LevelLayers.KeyFrameFactory.Create(partName, partsByName.get(partName), 0), sequence);
		}

   		host.GetSequencesPanel().Refresh();
   		A.GameContext.EventBus.fireEvent(new Events.SequencesChangedEvent());
	}
	
	private static Sequence CreateSingleFrameSequence() {
		Sequence sequence = new Sequence(){myFrames = new Frame[1]};
		sequence.myFrames[0] = new Frame();
		return sequence;
	}
	
	/// <summary>
	/// Acts only on a single selection. Enum.Parse throws when the name is not a PartTypeEnum
	/// member. A tech type gets 0.5 alpha; other types keep their current alpha.
	/// </summary>
	public void SetPartType(Str typeName) {
		if (selectedParts.Count == 1) {
			EntityObjectLink link = selectedParts[0].getComponent<EntityObjectLink>(EntityObjectLink.Key);
			PartRendererRef renderer = selectedParts[0].getComponent<PartRendererRef>(PartRendererRef.TypeId);
			
			link.getObject().PartType = (PartTypeEnum)System.Enum.Parse(typeof(PartTypeEnum), typeName.String);

			if (BaseObject.isTechPartType((PartTypeEnum)System.Enum.Parse(typeof(PartTypeEnum), typeName.String))) {
				renderer.renderer.setAlpha(0.5f);
				renderer.renderer.updateShader();
			}
		}
	}

	
	/// <summary>
	/// Name of the root entry; its index in partNames is the depth anchor in GetNewPartZ and
	/// updatePartsZ.
	/// </summary>
	private static readonly ni.utils.str.Str MainPartName = ni.utils.str.Str.create("Main");
	/// <summary>
	/// Depth gap between neighbouring parts in updatePartsZ and GetNewPartZ.
	/// </summary>
	private static readonly float PartZStep = 0.0001f;
	
	/// <summary>
	/// Only in edit mode, and not with Alt or Ctrl held: a click that hits nothing, or that is not
	/// a left click, clears the selection and notifies only if something was selected.
	/// </summary>
	private void OnMouseClick(ni.ui.MouseClickEvent clickEvent) {
		if (!A.GameContext.isEditMode()) {
			return;
		}
		
		if (A.GameContext.Ui.isAnyAltPressed() || A.GameContext.Ui.isAnyControlPressed()) {
			return;
		}
		
		if (A.GameContext.Ui.isRaycastHitsEmpty()  ||  !clickEvent.isLeftButtonClick) {
			DeselectAll(selectedParts.Count != 0);
		}
	}

	/// <summary>
	/// Sorts by descending local z: a part with higher z comes first, and z values judged equal by
	/// NIMathUtils.equal compare as 0.
	/// </summary>
	private int ComparePartsByZ(Str first, Str second) {
		Events.EditablePart firstPart = partsByName.get(first);
		LevelLayers.EntityBase secondPart = partsByName.get(second);
		BaseObject firstObject = firstPart.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject();
		BaseObject secondObject = secondPart.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject();

		if (NIMathUtils.equal(firstObject.transform.localPosition.z, secondObject.transform.localPosition.z)) {
			return 0;
		}

		if (firstObject.transform.localPosition.z > secondObject.transform.localPosition.z) {
			return -1;
		}

		return 1;
	}
	
	
	/// <summary>
	/// Gives each child the animator for its calculation state before drawing blue gizmos, and
	/// returns true for every child.
	/// </summary>
	private bool DrawChildGizmos(BaseObject __object) {
		__object.setCalcVars(animator);
		__object.drawGizmos(Color.blue);
		return true;
	}
}}
