/*
 * Base for runtime objective state, holding the definition it was created from; only the
 * constructor sets that definition.
 */
namespace Objectives
{
    public abstract class ObjectiveInstance
    {
        private ObjectiveDefinition m_Definition;

        public ObjectiveInstance(ObjectiveDefinition definition)
        {
            SetDefinition(definition);
        }

        public ObjectiveDefinition Definition { get { return m_Definition; } }

        private void SetDefinition(ObjectiveDefinition definition)
        {
            m_Definition = definition;
        }
    }
}
