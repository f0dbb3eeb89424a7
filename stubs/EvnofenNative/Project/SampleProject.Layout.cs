// Data of the stand-in host's sample project (not a host type), its hardware view beside the tree:
// SampleProject.Build gives it one connection (DI16 pin 1 to DO16 pin 1) and one visual group
// framing DI16 and DO16. The Builder adds them to the project's lists (HardwareEditor/Connection.cs);
// their blocks are recorded with the project like the others.

using ATL;
using Evnofen.HardwareEditor;

namespace Evnofen.Project
{
    internal static unsafe partial class SampleProject
    {
        sealed partial class Builder
        {
            public void AddConnection(CHWTreeData* product, CHWTreeData* productChild, string keySrc, string keyDst)
            {
                SHWConnection* connection = New<SHWConnection>();
                connection->m_pTreeDataProduct = product;
                connection->m_pTreeDataProductChild = productChild;
                Set((AtlValue*)&connection->m_keySrc, keySrc);
                Set((AtlValue*)&connection->m_keyDst, keyDst);
                IProject.CatalogueOf(m_project).Connections.Add((nint)connection);
            }

            /// <summary>A group at (x, y) of the given size around the elements with the keys (module part keys).</summary>
            public void AddGroup(string key, string comment, int x, int y, int width, int height, params string[] elements)
            {
                IHwVisualGroup* group = New<IHwVisualGroup>();
                Set(&group->m_strKey, key);
                Set(&group->m_strComment, comment);
                group->m_ptPosition.x = x;
                group->m_ptPosition.y = y;
                group->m_size.x = width;
                group->m_size.y = height;
                group->m_pElementKeys = (AtlValue*)New(elements.Length * sizeof(AtlValue));
                for (int i = 0; i < elements.Length; i++)
                {
                    Set(group->m_pElementKeys + i, elements[i]);
                }
                group->m_nElementCount = elements.Length;
                IProject.CatalogueOf(m_project).Groups.Add((nint)group);
            }
        }
    }
}
