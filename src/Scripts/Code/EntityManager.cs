/*
 * Registry of pooled entity kinds, keyed by the hashed prefab name. Init wraps each configured
 * pool group, creating its container and instances, and files it under Utils.StringToHash of its
 * EntityId. Entity classes can also hold named templates that decide how a spawned instance is set
 * up. Particle pools are kept separately; they can be loaded from Resources on demand and dropped
 * later by ReleaseResourceParticles. Spawned objects come back through EntityBase.Despawn, which
 * hands each one to the pool that allocated it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class EntityManager : MonoBehaviour
{
    [SerializeField]
    private List<EntityClass> m_entityClasses = null;

    [SerializeField]
    private List<SimpleEntityClass> m_particlePools = null;


    /// <summary>
    /// InitializePrefabPools fills this; when two groups share a name, the first stays and the
    /// others are only logged.
    /// </summary>
    private Dictionary<int, EntityClass> m_entityClassLookup = new Dictionary<int, EntityClass>();
    private Dictionary<int, SimpleEntityClass> m_particleLookup = new Dictionary<int, SimpleEntityClass>();

    /// <summary>
    /// Particle pools created from Resources in SpawnParticle, kept so ReleaseResourceParticles can
    /// unregister and destroy them.
    /// </summary>
    private List<SimpleEntityClass> m_resourceSimpleEntities = new List<SimpleEntityClass>(1);

    private StringBuilder m_pathBuilder = new StringBuilder(128);

    public List<SimpleEntityClass> ParticlePools
    {
        get { return m_particlePools; }
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    /// <summary>
    /// The hashed lookups stay empty until this runs, so Spawn, GetTemplate and the other id-based
    /// calls find nothing before it.
    /// </summary>
    public void Init()
    {      
        InitializePrefabPools();
    }

    private void InitializePrefabPools()
    {
        if (m_entityClasses == null)
            return;

        foreach (SimpleEntityClass prefabGroup in m_particlePools)
        {
            // Init builds the container and preallocates instances; a group with no prefab returns
            // false and is skipped, though its container object has already been made.
            if (prefabGroup == null || !prefabGroup.Init(this.transform))
                continue;

            int prefabNameHash = Utils.StringToHash(prefabGroup.EntityId);
          
            if (!m_particleLookup.ContainsKey(prefabNameHash))
                m_particleLookup.Add(prefabNameHash, prefabGroup);

            else
                Debug.LogError("Multiple Particle Entities defined with same name! " + prefabGroup.EntityId );
        }

        foreach (EntityClass prefabGroup in m_entityClasses)
        {
            if (prefabGroup == null || !prefabGroup.Init(this.transform))
                continue;

            int prefabNameHash = Utils.StringToHash(prefabGroup.EntityId);

            if (!m_entityClassLookup.ContainsKey(prefabNameHash))
                m_entityClassLookup.Add(prefabNameHash, prefabGroup);

            else
                Debug.LogError("Multiple Entities defined with same name! " + prefabGroup.EntityId );
        }
    }

    public void Preload()
    {
    }

    /// <summary>
    /// Returns null when the class or the template is unknown, or when the template is not a T,
    /// since the as cast yields null.
    /// </summary>
    public T GetTemplate<T>(string entityId, string template) where T : EntityTemplateBase
    {
        EntityClass ec;
        if (m_entityClassLookup.TryGetValue(Utils.StringToHash(entityId), out ec))
        {
            EntityTemplateBase etb = null;
            if (ec.TryGetTemplate(template, out etb))
            {
                return etb as T;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the class's own serialized list, so edits change it; templates added by
    /// LoadResourceTemplate go only into the lookup, not into this list.
    /// </summary>
    public List<EntityTemplateBase> GetTemplateList(string entityId)
    {
        EntityClass ec;
        if (m_entityClassLookup.TryGetValue(Utils.StringToHash(entityId), out ec))
        {
            return ec.Templates;
        }

        return null;
    }

    public EntityBase Spawn(string entityId, string template, Vector3 pos, Quaternion? rot = null)
    {
        EntityClass ec;
        if(m_entityClassLookup.TryGetValue(Utils.StringToHash(entityId), out ec))
        {
            // A missing rotation becomes identity; EntityClass.Spawn can still return null when
            // the template is missing or the pool is empty.
            return ec.Spawn(template, pos, (rot==null) ? Quaternion.identity : rot.Value);
        }

        DebugLog.LogMissingEntity(entityId);
        return null;
    }

    /// <summary>
    /// Each resource-loaded particle pool is unregistered and its container destroyed, which also
    /// destroys the idle instances parented under it; spawned ones were unparented by
    /// EntityPool.Pop and are not under it.
    /// </summary>
    public int ReleaseResourceParticles()
    {
        int result = 0;
        for (int i = 0; i < m_resourceSimpleEntities.Count; i++)
        {
            m_particleLookup.Remove(Utils.StringToHash(m_resourceSimpleEntities[i].EntityId));
            m_resourceSimpleEntities[i].DestroyContainer();
            result++;
        }

        m_resourceSimpleEntities.Clear();
        if (result > 0)
            Resources.UnloadUnusedAssets();
        return result;
    }

    /// <summary>
    /// Looks up the pool by hashed id. If the id is unknown and resourcePath is given, it loads the
    /// prefab from resourcePath + entityId, e.g. "FX/" and "Spark" give "FX/Spark", so the path
    /// must carry its own trailing slash.
    /// </summary>
    public EntityParticle SpawnParticle(string entityId, Vector3 pos, Quaternion? rot = null, string resourcePath = null)
    {
        SimpleEntityClass entPool;
        if (m_particleLookup.TryGetValue(Utils.StringToHash(entityId), out entPool))
        {
            //Valid
        }
        else if(resourcePath != null)
        {
            m_pathBuilder.Clear();
            m_pathBuilder.Append(resourcePath);
            m_pathBuilder.Append(entityId);

            EntityParticle loaded = Resources.Load<EntityParticle>(m_pathBuilder.ToString());
            // Unity's bool test on the loaded object is false when nothing exists at the path;
            // entPool then stays null and the id is reported as missing.
            if (loaded)
            {
                entPool = new SimpleEntityClass(loaded);
                entPool.Init(this.transform);
                // It is registered under the same hash used for lookup, so the next call for this
                // id finds the pool without loading again.
                m_particleLookup[Utils.StringToHash(entityId)] = entPool;

                m_resourceSimpleEntities.Add(entPool);
            }
        }

        if (entPool.NotNull())
        {
            EntityBase ent = entPool.Spawn(pos, rot);
            if (ent.NotNull())
            {
                // The cast can only fail for an inspector-configured particle pool whose prefab is
                // not an EntityParticle; pools loaded above hold EntityParticle prefabs.
                EntityParticle part = ent as EntityParticle;
                if (part.NotNull())
                {
                    return part;
                }
                else
                {
                    Debug.LogError("SpawnParticle " + entityId + " not a particle");
                }
            }
        }
        else
        {
            DebugLog.LogMissingEntity(entityId);
        }

        return null;
    }

    /// <summary>
    /// The enumerator is a struct over the class's live active list, so spawning or despawning that
    /// kind during enumeration makes MoveNext throw.
    /// </summary>
    public bool GetActiveEntities(string entityId, out List<EntityBase>.Enumerator ents)
    {
        EntityClass ec;
        if (m_entityClassLookup.TryGetValue(Utils.StringToHash(entityId), out ec))
        {
            ents = ec.ActiveEntities;
            return true;
        }

        Debug.LogError("Entity Does Not Exist in Manager");
        // A default enumerator holds no list, so callers must check the return value before using
        // it.
        ents = new List<EntityBase>.Enumerator();
        return false;
    }

    /// <summary>
    /// Entities go back to their own pool through EntityBase.Despawn; objects without EntityBase
    /// are destroyed instead, and null is ignored.
    /// </summary>
    public void Despawn(GameObject go)
    {
        if (go != null)
        {
            EntityBase be = go.GetComponent<EntityBase>();
            if (be != null)
            {
                be.Despawn();
            }
            else //Non-Spawned Prefabs
            {
                Debug.Log("EntityManager:Tried to Despawn a non BaseEntity" + go.name);
                GameObject.Destroy(go);
            }
        }
    }

    public void DespawnAllOfType(string entId)
    {
        EntityClass ec;
        if (m_entityClassLookup.TryGetValue(Utils.StringToHash(entId), out ec))
        {
            ec.DespawnAll();
        }
    }

    /// <summary>
    /// This covers entity classes only; particle pools keep their spawned particles.
    /// </summary>
    public void DespawnAll()
    {
        foreach(EntityClass pool in m_entityClasses)
        {
            pool.DespawnAll();
        }
    }

    public void DespawnAllExcept(string except)
    {
        foreach(EntityClass pool in m_entityClasses)
        {
            if(pool.EntityId != except)
                pool.DespawnAll();
        }
    }

    /// <summary>
    /// Picks the first templated class whose template list is empty or whose first template has
    /// exactly this type; GetType equality means a subclass does not match. Returns null and logs
    /// when no class qualifies.
    /// </summary>
    internal TemplateType LoadResourceTemplate<TemplateType>(string path) where TemplateType : EntityTemplateBase
    {
        for (int i = 0; i < m_entityClasses.Count; i++)
        {
            if (
                m_entityClasses[i].IsTemplated && (m_entityClasses[i].Templates.Count == 0 ||
                m_entityClasses[i].Templates[0].GetType() == typeof(TemplateType))
                )
            {
                return m_entityClasses[i].LoadResourceTemplate<TemplateType>(path);
            }
        }

        Debug.LogError("LoadResourceTemplate EntityClass not found " + typeof(TemplateType).Name);
        return null;
    }

    /// <summary>
    /// Hands the template to every class whose list is empty or whose first template has the same
    /// type, without the IsTemplated test used when loading.
    /// </summary>
    internal void ReleaseResourceTemplate(EntityTemplateBase template)
    {
        if (template.NotNull())
        {
            for (int i = 0; i < m_entityClasses.Count; i++)
            {
                if (
                    m_entityClasses[i].Templates.Count == 0 ||
                    m_entityClasses[i].Templates[0].GetType() == template.GetType()
                    )
                {
                    m_entityClasses[i].ReleaseResourceTemplate(template);
                }
            }
        }
    }

    internal bool HasTemplate(string entClassId, string template)
    {
        EntityClass ec;
        return (m_entityClassLookup.TryGetValue(Utils.StringToHash(entClassId), out ec) && ec.HasTemplate(template));
    }

    /// <summary>
    /// Pool group with its own container GameObject named after the prefab; it is serialized so the
    /// pool and its prefab are set in the inspector.
    /// </summary>
    [System.Serializable]
    public class SimpleEntityClass
    {
        [SerializeField]
        protected EntityPool m_pool;
        protected GameObject m_container;

        /// <summary>
        /// Builds a group at run time, as SpawnParticle does; Init must still be called to create
        /// instances.
        /// </summary>
        public SimpleEntityClass(EntityBase obj)
        {
            m_pool = new EntityPool();
            m_pool.EntityPrefab = obj;
        }

        public List<EntityBase>.Enumerator ActiveEntities
        {
            get { return m_pool.ActiveEntities; }
        }

        public string EntityId
        {
            get { return m_pool.PrefabName; }
        }

        public bool IsValid
        {
            get { return m_pool.IsValid; }
        }

        public virtual bool Init(Transform parentContainer)
        {
            // Each call makes a new container under parentContainer, even when the pool then
            // reports that it has no prefab.
            m_container = new GameObject(EntityId);
            m_container.transform.parent = parentContainer;

            return m_pool.Init(m_container.transform);
        }

        public void DestroyContainer()
        {
            // Destroying the container also destroys the idle instances parented to it; clearing
            // the field makes repeat calls do nothing.
            if (m_container != null)
                UnityEngine.Object.Destroy(m_container);
            m_container = null;
        }

        public EntityBase Spawn(Vector3 pos, Quaternion? rot = null)
        {
            EntityBase simpleEntity = m_pool.Spawn();
            if (simpleEntity != null)
            {
                simpleEntity.Init(null, pos, (rot == null) ? Quaternion.identity : rot.Value);
            }

            return simpleEntity;
        }
    }

    /// <summary>
    /// Pool group that can also hold named templates, indexed by hashed Id once Init has run.
    /// </summary>
    [System.Serializable]
    public class EntityClass : SimpleEntityClass
    {
        [SerializeField]
        private List<EntityTemplateBase> m_templates = null;

        /// <summary>
        /// Init builds this from the serialized list and LoadResourceTemplate extends it; it is
        /// null until Init, so the template methods need Init first.
        /// </summary>
        [System.NonSerialized]
        private Dictionary<int, EntityTemplateBase> m_templatesLookup = null;

        private bool m_templated = false;

        public EntityClass(EntityBase obj) : base(obj)
        {
            m_templates = new List<EntityTemplateBase>();
        }

        public List<EntityTemplateBase> Templates
        {
            get { return m_templates; }
        }

        public bool IsTemplated
        {
            get { return m_templated; }
        }

        public override bool Init(Transform parentContainer)
        {
            m_templatesLookup = new Dictionary<int, EntityTemplateBase>();
            // Null slots are skipped; two templates with the same Id make Dictionary.Add throw, so
            // names must be unique within a class.
            foreach (EntityTemplateBase tpl in m_templates)
            {
                if (tpl == null)
                    continue;

                tpl.Init();
                m_templatesLookup.Add(Utils.StringToHash(tpl.Id), tpl);
            }

            m_templated = m_pool.EntityPrefab.IsTemplated;
            return base.Init(parentContainer);
        }

        /// <summary>
        /// Returns null when nothing loads or a template with the same Id is already registered; a
        /// new one is initialised and added to the lookup only, not to Templates.
        /// </summary>
        public TemplateType LoadResourceTemplate<TemplateType>(string path) where TemplateType : EntityTemplateBase
        {
            TemplateType temp = Resources.Load<TemplateType>(path);

            if (temp.NotNull()
                && !m_templatesLookup.ContainsKey(Utils.StringToHash(temp.Id)))
            {
                temp.Init();
                m_templatesLookup.Add(Utils.StringToHash(temp.Id), temp);
                return temp;
            }

            return null;
        }

        /// <summary>
        /// Unregisters by Id, destroys the object, then asks Unity to unload assets that nothing
        /// references any more.
        /// </summary>
        public void ReleaseResourceTemplate(EntityTemplateBase template)
        {
            m_templatesLookup.Remove(Utils.StringToHash(template.Id));
            UnityEngine.Object.Destroy(template);
            Resources.UnloadUnusedAssets();
        }

        public bool TryGetTemplate(string templateName, out EntityTemplateBase tpl)
        {
            return m_templatesLookup.TryGetValue(Utils.StringToHash(templateName), out tpl);
        }

        public bool HasTemplate(string templateName)
        {
            EntityTemplateBase temp;
            return (m_templatesLookup.TryGetValue(Utils.StringToHash(templateName), out temp));
        }

        /// <summary>
        /// Templated classes need a known template and pass its GameObject to the entity's Init;
        /// other classes ignore templateName and pass null.
        /// </summary>
        public EntityBase Spawn(string templateName, Vector3 pos, Quaternion rot)
        {
            EntityTemplateBase temp;
            if (m_templated)
            {
                if (TryGetTemplate(templateName, out temp))
                {
                    EntityBase result = m_pool.Spawn();
                    if (result != null)
                    {
                        result.Init(temp.gameObject, pos, rot);
                    }
                    else
                    {
                        Debug.Log("Failed Spawning " + EntityId + " Template " + templateName);
                    }
                    return result;
                }
                else
                {
                    Debug.Log("Spawning " + EntityId +" Missing Template " + templateName);
                    return null;
                }
            }
            else
            {
                EntityBase result = m_pool.Spawn();
                if (result != null)
                {
                    result.Init(null, pos, rot);
                }
                else
                {
                    Debug.Log("Failed Spawning " + EntityId);
                }

                return result;
            }
        }

        public void DespawnAll()
        {
            m_pool.DespawnAll();
        }

        /// <summary>
        /// Matches by name, not by reference, comparing each stored template's Id with tpl.name;
        /// null slots are skipped.
        /// </summary>
        public bool EditorHasTemplate(EntityTemplateBase tpl)
        {
            for (int i = 0; i < m_templates.Count; ++i)
            {
                if (m_templates[i].NotNull() && m_templates[i].Id == tpl.name)
                    return true;
            }

            return false;
        }
    }
}
