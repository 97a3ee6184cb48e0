/*
 * Keeps an ordered list of child objects, mirrors each change to the remote side through
 * TeslaClient, and has every child record this container among its parents. The typed Add, Insert
 * and Remove do this bookkeeping, and the untyped IList members forward to them for
 * IPropertyContained values. DestroyRemote empties the container and drops the remote ID mapping
 * only for children left with no parent at all, so a child shared with another container survives.
 * A child appears at most once, and duplicates are ignored.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Xml.Serialization;
using GartaRa.Common.Controls.ViewPanel;

namespace GartaRa.Common.Controls
{
    public class GenericPropertyContainer : GenericPropertyHolder, IPropertyContainer
    {
        public GenericPropertyContainer()
            : base()
        {
        }

        public override void DestroyRemote()
        {
            // Destroy the children
            ArrayList kChildrenCopy = new ArrayList(Children);
            // The copy is taken first because RemoveAll empties m_kChildren, and the loop below
            // still needs the former children to check their parent counts.
            RemoveAll();

            // Destroy any of the children that no longer have 
            // parents
            foreach(IPropertyContained kChild in kChildrenCopy)
            {
                if (kChild.Parents.Count == 0)
                {
                    TeslaClient.Instance.RemoveObjectToIDMapping(kChild);
                }
            }

            // The base teardown runs last, after every child has been detached.
            base.DestroyRemote();
        }

        public IList Children
        {
            // This is a read-only wrapper over the live list, so callers see later changes but
            // cannot edit through it.
            get { return ArrayList.ReadOnly(m_kChildren); }
        }

        public virtual int Add(IPropertyContained c)
        {
            if (!m_kChildren.Contains(c))
            {
                c.AddParent(this);

                // The count before the append is the index the child will get, so local and remote
                // positions agree; a duplicate returns -1 instead.
                TeslaClient.Instance.AddToRemoteContainer(this, c, 
                    m_kChildren.Count);

                int iIndex = m_kChildren.Add(c);

                return iIndex;
            }

            return -1;
        }

        public virtual void Insert(int index, IPropertyContained c)
        {
            if (!m_kChildren.Contains(c))
            {
                c.AddParent(this);

                // Unlike Add, the local insert comes before the remote call; both use the same
                // index.
                m_kChildren.Insert(index, c);

                TeslaClient.Instance.AddToRemoteContainer(this, c, index);
            }
        }

        public virtual void Remove(IPropertyContained c)
        {
            if (m_kChildren.Contains(c))
            {
                c.RemoveParent(this);

                m_kChildren.Remove(c);

                TeslaClient.Instance.RemoveFromRemoteContainer(this, c);
            }
        }

        public virtual void RemoveAll()
        {
            ArrayList kChildrenCopy = new ArrayList(m_kChildren);
            // The loop iterates a copy because Remove deletes from m_kChildren, which would break
            // an enumerator over that list.
            foreach(IPropertyContained kChild in kChildrenCopy)
            {
                this.Remove(kChild);
            }
        }
        
        #region IList Members

        public int Count
        {
            get { return m_kChildren.Count; }
        }

        public bool IsSynchronized { get { return m_kChildren.IsSynchronized; } }

        public object SyncRoot { get { return m_kChildren.SyncRoot; } }

        public void CopyTo(Array array, int arrayIndex)
        {
            m_kChildren.CopyTo(array, arrayIndex);
        }

        public IEnumerator GetEnumerator()
        {
            return m_kChildren.GetEnumerator();
        }

        public bool IsFixedSize { get { return m_kChildren.IsFixedSize; } }

        public bool IsReadOnly { get { return m_kChildren.IsReadOnly; } }

        public object this[int index]
        {
            get
            {
                return m_kChildren[index];
            }
            set
            {
                m_kChildren[index] = value;
            }
        }

        public int Add(object value)
        {
            if (value is IPropertyContained)
            {
                return this.Add((IPropertyContained)value);
            }

            // Values that are not IPropertyContained are rejected here, while the untyped Insert
            // and Remove put such values straight into the list.
            throw new NotSupportedException();
        }

        public void Clear()
        {
            this.RemoveAll();
        }

        public bool Contains(object value)
        {
            return m_kChildren.Contains(value);
        }

        public int IndexOf(object value)
        {
            return m_kChildren.IndexOf(value);
        }

        public void Insert(int index, object value)
        {
            if (value is IPropertyContained)
            {
                this.Insert(index, (IPropertyContained)value);
                return;
            }

            // A plain object gets no parent link and no remote call.
            m_kChildren.Insert(index, value);
        }

        public void Remove(object value)
        {
            if (value is IPropertyContained)
            {
                this.Remove((IPropertyContained)value);
                return;
            }

            m_kChildren.Remove(value);
        }

        public void RemoveAt(int index)
        {
            m_kChildren.RemoveAt(index);
        }

        #endregion

        protected ArrayList m_kChildren = new ArrayList();

    }
}
