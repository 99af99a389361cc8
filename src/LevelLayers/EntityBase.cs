using System;
using ni.utils.bits;

namespace LevelLayers {
/// <summary>
/// An entity: an id and components kept by component index. A wrapper entity (EditablePart)
/// overrides the virtual members to forward them to the entity it wraps.
/// </summary>
public abstract class EntityBase {
    private long myId;
    private EntityBase myWrapped;
    private EntityBase myWrapper;
    private ComponentType[] myComponents;
    private int myCount;
    private Bits myBits = new Bits();
    private Bits myFamilies = new Bits();
    internal EntityWorld myWorld;

    protected EntityBase(long id) {
        myId = id;
    }

    public void setId(long id) { myId = id; }

    public long getId() { return myId; }

    /// <summary>Links the entity this one wraps.</summary>
    public void setWrapped(EntityBase wrapped) { myWrapped = wrapped; }

    /// <summary>Links the wrapper of this entity.</summary>
    public void setWrapper(EntityBase wrapper) { myWrapper = wrapper; }

    internal EntityBase getWrapper() { return myWrapper; }

    /// <summary>The entity that holds the components: the wrapped one, or this.</summary>
    public virtual EntityBase unwrap() { return myWrapped ?? this; }

    /// <summary>Resets for reuse: removes all components and the link to the old wrapper.</summary>
    public virtual void reset() {
        removeAllComponents();
        myWrapper = null;
    }

    public virtual int getComponentCount() { return myCount; }

    /// <summary>Adds a component, replacing (and releasing) one of the same type.</summary>
    public virtual EntityBase addComponent(ComponentType component) {
        if (component == null) throw new EntityException("component cannot be null.");
        var index = ComponentType.indexOf(component.GetType());
        if (myComponents == null) myComponents = new ComponentType[Math.Max(16, index + 1)];
        else if (index >= myComponents.Length) Array.Resize(ref myComponents, Math.Max(index + 1, myComponents.Length * 2));
        var old = myComponents[index];
        if (old == component) return this;
        myComponents[index] = component;
        myBits.set(index);
        if (old != null) release(old);
        else myCount++;
        myWorld?.changed(this);
        return this;
    }

    /// <summary>Removes the component and returns it to its pool; null if it was not attached.</summary>
    public virtual ComponentType removeComponent(ComponentType component) {
        if (component == null) return null;
        var index = ComponentType.indexOf(component.GetType());
        if (getAt(index) != component) return null;
        myComponents[index] = null;
        myBits.clear(index);
        myCount--;
        myWorld?.changed(this);
        release(component);
        return component;
    }

    public virtual ComponentType getComponent(Type type) { return getAt(ComponentType.indexOf(type)); }

    public virtual void removeAllComponents() {
        if (myComponents == null) return;
        for (var i = 0; i < myComponents.Length; i++) {
            if (myComponents[i] != null) removeComponent(myComponents[i]);
        }
    }

    public virtual bool hasComponent(Type type) { return getComponent(type) != null; }

    public virtual bool matches(Family family) { return myBits.containsAll(family.bits); }

    public virtual bool hasComponentAt(int index) { return getAt(index) != null; }

    /// <summary>Indices of the attached components.</summary>
    public virtual Bits getComponentBits() { return myBits; }

    /// <summary>Indices of the world's families this entity belongs to.</summary>
    public virtual Bits getFamilyBits() { return myFamilies; }

    public T getComponent<T>(int key) where T : ComponentType {
        return unwrap().getAt(key) as T;
    }

    /// <summary>The entity's component of fresh's type, or fresh after attaching it.</summary>
    public T getComponent<T>(ComponentType fresh) where T : ComponentType {
        var have = getComponent(fresh.GetType());
        if (have != null) return (T) have;
        addComponent(fresh);
        return (T) fresh;
    }

    /// <summary>False once the entity was removed from its world or its pooled entity reused.</summary>
    public bool isAlive() {
        var e = unwrap();
        return e.myId >= 0 && (e == this || e.myWrapper == this);
    }

    internal ComponentType getAt(int index) {
        return myComponents != null && index >= 0 && index < myComponents.Length ? myComponents[index] : null;
    }

    /// <summary>Called for each removed or replaced component.</summary>
    protected virtual void release(ComponentType component) {
        component.reset();
    }
}
}
