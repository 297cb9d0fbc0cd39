/*
 * Compares two drawing objects, each identified by an id, by pairing their property sets inside
 * one provider. The constructors wrap each id in an AutocadObjectProperties, taking per-side
 * properties from a parent provider when there is one. Equivalence checks and value collection
 * both open a transaction on each object's database, fetch both objects, hand them to the
 * base-class logic, and record successful results in CacheManager so a later provider for the same
 * pair can reuse them. Additional providers are created once per instance through
 * PropertyProviderManager and copy this provider's filtering flags.
 */
namespace Autodesk.RalteLix.PropertyManagement
{
  using System;
  using System.Collections;

  public class AutocadPropertyProvider : ProviderBase
  {
    public AutocadPropertyProvider() : base()
    {
    }

    public AutocadPropertyProvider(bool exactEquivalence) : base(exactEquivalence)
    {
      // Both sides receive the same freshly constructed PMObjectId instance.
      PMObjectId objectId = new PMObjectId();
      initializeObjects(objectId, objectId);
    }

    public AutocadPropertyProvider(PMObjectId objId1, PMObjectId objId2) : base()
    {
      initializeObjects(objId1, objId2);
    }

    public AutocadPropertyProvider(PMObjectId objId1, PMObjectId objId2, bool exactEquivalence) : base(exactEquivalence)
    {
      initializeObjects(objId1, objId2);
    }

    protected AutocadPropertyProvider(PMObjectId objId1, PMObjectId objId2, IPropertyProvider parentProvider) : base(parentProvider)
    {
      initializeObjects(objId1, objId2);
    }

    protected AutocadPropertyProvider(Autodesk.AutoCAD.DatabaseServices.ObjectId objId1,
      Autodesk.AutoCAD.DatabaseServices.ObjectId objId2, IPropertyProvider parentProvider) : base(parentProvider)
    {
      initializeObjects(PropertyUtilities.asAecObjectId(objId1), PropertyUtilities.asAecObjectId(objId2));
    }

    /// <summary>
    /// Index 0 or 1, via ObjectIndex, selects a side and returns its target id; any other index
    /// throws ArgumentException. Both slots must already hold AutocadObjectProperties, which
    /// initializeObjects guarantees.
    /// </summary>
    public PMObjectId objectIdAt(int index)
    {
      switch((ObjectIndex)index)
      {
        case ObjectIndex.TargetObjectIndex1:
          AutocadObjectProperties obj1 = m_objProps1 as AutocadObjectProperties;
          return obj1.TargetObjectId;
        case ObjectIndex.TargetObjectIndex2:
          AutocadObjectProperties obj2 = m_objProps2 as AutocadObjectProperties;
          return obj2.TargetObjectId;
      }
      throw new System.ArgumentException();
    }

    public override bool collectPropertyDescriptors()
    {
      bool rc = base.collectPropertyDescriptors();
      // Only a top-level provider, one with no parent, whose name is still empty after a
      // successful base collection gets the class type name. Nested providers keep whatever name
      // they already have.
      if (rc && this.Name == string.Empty && this.ParentProvider == null)
      {
        Name = ClassTypeName;
        DisplayName = ClassTypeDisplayName;
      }
      return rc;
    }

    public override bool areEquivalent()
    {
      bool obj1Null = m_objProps1.isObjectNull();
      bool obj2Null = m_objProps2.isObjectNull();
  
      if(obj1Null && obj2Null)
        return true;   // null objects are equivalent to each other

      if(obj1Null ^ obj2Null)
        return false;   // one null, one not is not equivalent

      // The null checks come first, so the base comparison only ever sees two non-null objects.
      return base.areEquivalent();
    }

    public override bool arePropertiesEquivalent()
    {
      bool obj1Null = m_objProps1.isObjectNull();
      bool obj2Null = m_objProps2.isObjectNull();
  
      if(obj1Null && obj2Null)
        return true;   // null objects are equivalent to each other

      if(obj1Null ^ obj2Null)
        return false;   // one null, one not is not equivalent

      // The cache is consulted only after the null cases, which are answered directly and never
      // cached.
      bool cachedValue = false;
      if(CacheManager.findEquality(this, out cachedValue))
        return cachedValue;

      bool rc = false;
      AutocadObjectProperties objProps1 = m_objProps1 as AutocadObjectProperties;
      AutocadObjectProperties objProps2 = m_objProps2 as AutocadObjectProperties;
      // Identical ids mean the same object, so no transaction is opened and nothing is written to
      // the cache.
      if(objProps1.TargetObjectId == objProps2.TargetObjectId)   // performance optimization
        return true;
    
      // The two objects may live in different databases, so each side gets its own transaction
      // manager and transaction.
      Autodesk.AutoCAD.DatabaseServices.TransactionManager tm1
        = PropertyUtilities.getTransactionManager(objProps1.TargetObjectId.Id);
      Autodesk.AutoCAD.DatabaseServices.Transaction trans1 = PropertyUtilities.startTransaction(tm1);

      Autodesk.AutoCAD.DatabaseServices.TransactionManager tm2
        = PropertyUtilities.getTransactionManager(objProps2.TargetObjectId.Id);
      Autodesk.AutoCAD.DatabaseServices.Transaction trans2 = PropertyUtilities.startTransaction(tm2);
      try
      {
        Autodesk.AutoCAD.DatabaseServices.DBObject dbObj1 = PropertyUtilities.getObject(objProps1.TargetObjectId, tm1);
        Autodesk.AutoCAD.DatabaseServices.DBObject dbObj2 = PropertyUtilities.getObject(objProps2.TargetObjectId, tm2);
        rc = impArePropertiesEquivalent(dbObj1, dbObj2);
        // Commits run in reverse order of starting, second transaction first.
        PropertyUtilities.commit(trans2);
        PropertyUtilities.commit(trans1);
      }
      catch
      {
        // Any exception aborts both transactions and returns false without caching, so the pair is
        // evaluated again on the next call.
        PropertyUtilities.abort(trans2);
        PropertyUtilities.abort(trans1);
        return false;
      }
      finally
      {
        // Both transactions are disposed on every path, including the early return from the catch
        // block.
        PropertyUtilities.dispose(trans2);
        PropertyUtilities.dispose(trans1);
      }

      CacheManager.insertEquality(this, rc);
      return rc;
    }

    public override bool collectValues()
    {
      AutocadPropertyProvider cachedProvider = null;
      if(CacheManager.findProperties(this, out cachedProvider))
      {
        // useCachedPropertiesFrom returns true unconditionally, so a cache hit always skips
        // opening transactions.
        if(useCachedPropertiesFrom(cachedProvider))
          return true;
      }

      bool rc = true;
      AutocadObjectProperties objProps1 = m_objProps1 as AutocadObjectProperties;
      AutocadObjectProperties objProps2 = m_objProps2 as AutocadObjectProperties;
      Autodesk.AutoCAD.DatabaseServices.TransactionManager tm1
        = PropertyUtilities.getTransactionManager(objProps1.TargetObjectId.Id);
      Autodesk.AutoCAD.DatabaseServices.Transaction trans1 = PropertyUtilities.startTransaction(tm1);

      Autodesk.AutoCAD.DatabaseServices.TransactionManager tm2
        = PropertyUtilities.getTransactionManager(objProps2.TargetObjectId.Id);
      Autodesk.AutoCAD.DatabaseServices.Transaction trans2 = PropertyUtilities.startTransaction(tm2);
      try
      {
        Autodesk.AutoCAD.DatabaseServices.DBObject dbObj1 = PropertyUtilities.getObject(objProps1.TargetObjectId, tm1);
        Autodesk.AutoCAD.DatabaseServices.DBObject dbObj2 = PropertyUtilities.getObject(objProps2.TargetObjectId, tm2);
        rc = collectValues(dbObj1, dbObj2);
        PropertyUtilities.commit(trans2);
        PropertyUtilities.commit(trans1);
      }
      catch
      {
        // A failure marks the result false, which also keeps this provider out of the properties
        // cache below.
        rc = false;
        PropertyUtilities.abort(trans2);
        PropertyUtilities.abort(trans1);
      }
      finally
      {
        PropertyUtilities.dispose(trans2);
        PropertyUtilities.dispose(trans1);
      }

      if(rc)
        CacheManager.insertProperties(this);

      return rc;
    }
 
    /// <summary>
    /// Returns 0 or 1 for the side the id belongs to, or -1 for a non-PMObjectId or no match.
    /// Direct target ids on both sides are checked before either side's cached targets. For
    /// example, an id that is side 2's target and also cached on side 1 yields 1.
    /// </summary>
    public override int indexOf(object obj)
    {
      if(obj is PMObjectId)
      {
        PMObjectId compId = obj as PMObjectId;
        AutocadObjectProperties objProps1 = m_objProps1 as AutocadObjectProperties;
        AutocadObjectProperties objProps2 = m_objProps2 as AutocadObjectProperties;
        if(compId == objProps1.TargetObjectId)
          return 0;
        if(compId == objProps2.TargetObjectId)
          return 1;
        if(objProps1.hasCachedTargetObject(compId))
          return 0;
        if(objProps2.hasCachedTargetObject(compId))
          return 1;
      }
      return -1;
    }

    /// <summary>
    /// Depends on the base constructor having set ParentProvider already. With a parent, side one
    /// takes the parent's properties at index 0 and side two those at index 1. Without one, common
    /// properties are transferred between the two fresh sides.
    /// </summary>
    private void initializeObjects(PMObjectId objId1, PMObjectId objId2)
    {
      if(ParentProvider != null)
      {
        m_objProps1 = new AutocadObjectProperties(objId1, ParentProvider.objectPropertiesAt(0));
        m_objProps2 = new AutocadObjectProperties(objId2, ParentProvider.objectPropertiesAt(1));
      }
      else
      {
        m_objProps1 = new AutocadObjectProperties(objId1);
        m_objProps2 = new AutocadObjectProperties(objId2);
        transferCommonProperties();
      }
    }

    /// <summary>
    /// True when either id is null, not only when both are. If id1 is valid and id2 is null the
    /// result is true. If id1 is null the result is true without looking at id2.
    /// </summary>
    public override bool areObjectsNull()
    {
      AutocadObjectProperties objProps1 = m_objProps1 as AutocadObjectProperties;
      AutocadObjectProperties objProps2 = m_objProps2 as AutocadObjectProperties;
      if(!objProps1.TargetObjectId.Id.IsNull)
        return objProps2.TargetObjectId.Id.IsNull;
      return true;
    }

    protected override void collectAdditionalProviders(object obj1, object obj2)
    {
      // A non-null list marks collection as done, so repeated calls do no further work.
      if(m_additionalProviders != null)
        return;  // already done

      base.collectAdditionalProviders(obj1, obj2);
      AutocadObjectProperties objProps1 = m_objProps1 as AutocadObjectProperties;
      AutocadObjectProperties objProps2 = m_objProps2 as AutocadObjectProperties;
      PropertyProviderManager ppm = PropertyProviderManager.getInstance();
      if(ppm != null)
      {
        ArrayList aList = ppm.createAdditionalProviders(objProps1.TargetObjectId, objProps2.TargetObjectId, this);
        foreach(IPropertyProvider ip in aList)
        {
          // Each additional provider copies this provider's filtering settings, so nested
          // comparisons follow the same rules.
          ip.DifferencesOnly = DifferencesOnly;
          ip.AllowNullObjects = AllowNullObjects;
          ip.ComparablePropertiesOnly = ComparablePropertiesOnly;
          ip.AllowNullObjects = AllowNullObjects;
          m_additionalProviders.Add(ip);
        }
      }
      else
        m_additionalProviders = new ArrayList();
    }

    /// <summary>
    /// Copies both sides' properties from the cached provider and takes its AdditionalProviders, so
    /// collectAdditionalProviders later sees a non-null list and returns early.
    /// </summary>
    protected bool useCachedPropertiesFrom(AutocadPropertyProvider cachedProvider)
    {
      AutocadObjectProperties objProps1 = m_objProps1 as AutocadObjectProperties;
      AutocadObjectProperties objProps2 = m_objProps2 as AutocadObjectProperties;
      objProps1.useCachedPropertiesFrom(cachedProvider.m_objProps1);
      objProps2.useCachedPropertiesFrom(cachedProvider.m_objProps2);
      m_additionalProviders = cachedProvider.AdditionalProviders;
      return true;
    }

    /// <summary>
    /// Returns null only when neither sub-object resolves to a non-null id. If just one resolves, a
    /// provider is still built with a null id on the other side.
    /// </summary>
    internal static AutocadPropertyProvider createProvider(object subObject1, object subObject2, IPropertyProvider parent)
    {
      PMObjectId objectId1 = resolveObjectId(subObject1);
      PMObjectId objectId2 = resolveObjectId(subObject2);
      if(objectId1.Id.IsNull && objectId2.Id.IsNull)
        return null;
      return new AutocadPropertyProvider(objectId1, objectId2, parent);
    }

    /// <summary>
    /// Accepts an AutoCAD ObjectId or a PMObjectId. Any other input, or an id that is null,
    /// produces a PMObjectId wrapping ObjectId.Null, so callers always receive an object whose Id
    /// they can test.
    /// </summary>
    private static PMObjectId resolveObjectId(object obj)
    {
      if(PropertyUtilities.isObjectId(obj))
      {
        Autodesk.AutoCAD.DatabaseServices.ObjectId objectId = (Autodesk.AutoCAD.DatabaseServices.ObjectId)obj;
        if(!objectId.IsNull)
          return PropertyUtilities.asAecObjectId(objectId);
      }
      else if(PropertyUtilities.isAecObjectId(obj))
      {
        PMObjectId objectId = obj as PMObjectId;
        if(!objectId.Id.IsNull)
          return objectId;
      }
      return new PMObjectId(Autodesk.AutoCAD.DatabaseServices.ObjectId.Null);
    }
  }
}
