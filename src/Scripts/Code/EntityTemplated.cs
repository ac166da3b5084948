/*
 * Entity bound to a typed template. Reporting IsTemplated makes EntityClass spawn it through a
 * named template, and Init takes that template's component, keeping it only when it has the
 * expected type, then runs InitTemplate.
 */
using UnityEngine;
using System;

public class EntityTemplated<EntityTemplateType> : LevelEntity where EntityTemplateType : EntityTemplateBase
{
    private EntityTemplateType m_template;

    public EntityTemplateType Template
    {
        get { return m_template; }
    }
    public override bool IsTemplated
    {
        get { return true; }
    }
    public override Type TemplateType
    {
        get { return typeof(EntityTemplateType); }
    }

    public override bool Init(GameObject template, Vector3 pos, Quaternion rot)
    {
        base.Init(template, pos, rot);
        EntityTemplateBase tpl = template.GetComponentSafe<EntityTemplateBase>();
        EntityTemplateType typedTpl = tpl as EntityTemplateType;

        if (typedTpl != null)
        {
            m_template = typedTpl;
            return InitTemplate();
        }

        // A template of the wrong type returns false and leaves the previous template in place.
        return false;
    }

    public void SwitchTemplate(EntityTemplateType tpl)
    {
        if (tpl.NotNull())
        {
            m_template = tpl;
            InitTemplate();
        }
    }

    public virtual bool InitTemplate()
    {
        return true;
    }
}
