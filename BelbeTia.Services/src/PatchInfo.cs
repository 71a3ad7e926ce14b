/*
 * Holds the details of one available update for a service: a hash, new version identifiers and
 * name, a numeric id, a download address and a lockout value. The Service setter copies the
 * service's Scope into Scope, and Service is left out of XML, so only Scope is written. Equals
 * compares every field, letting two instances built from the same data count as the same patch.
 */
using System;
using System.Xml.Serialization;

namespace BelbeTia.Services
{
    public class PatchInfo
    {
        #region Member Variables
        private Service service;
        private string scope;
        private string hash;
        private string newVerID;
        private string newUnique;
        private string newVerName;
        private int filePlanetID;
        private string downloadURL;
        private string lockout;
        #endregion

        #region Constructors
        /// <summary>
        /// svc must not be null, because its Scope is read at once. A filePlanetID that
        /// int.TryParse rejects (null, non-numeric or outside Int32 range) leaves the field 0, so
        /// "123" gives 123 and "abc" gives 0.
        /// </summary>
        public PatchInfo(Service svc, string hash, string newVerID, string newUnique, string newVerName, string filePlanetID, string downloadURL, string lockout)
        {
            service = svc;
            scope = svc.Scope;
            this.hash = hash;
            this.newVerID = newVerID;
            this.newUnique = newUnique;
            this.newVerName = newVerName;
            int.TryParse(filePlanetID, out this.filePlanetID);
            this.downloadURL = downloadURL;
            this.lockout = lockout;
        }

        /// <summary>
        /// Leaves Service null, Scope empty, the other strings null and FilePlanetID 0.
        /// </summary>
        public PatchInfo()
        {
            this.service = null;
            this.scope = String.Empty;
        }
        #endregion

        #region Base Overrides
        public override bool Equals(object obj)
        {
            PatchInfo other = obj as PatchInfo;
            if (other == null) return false;
            // Service is compared with its type's != operator, while the string fields use value
            // equality, so equal text held in separate string objects still matches.
            if (Service != other.Service) return false;
            if (Scope != other.Scope) return false;
            if (Hash != other.Hash) return false;
            if (NewVerID != other.NewVerID) return false;
            if (NewUnique != other.NewUnique) return false;
            if (NewVerName != other.NewVerName) return false;
            if (FilePlanetID != other.FilePlanetID) return false;
            if (DownloadURL != other.DownloadURL) return false;
            if (Lockout != other.Lockout) return false;
            return true;
        }

        /// <summary>
        /// Null properties (as in an instance from the parameterless constructor) are left out.
        /// </summary>
        public override int GetHashCode()
        {
            // Every field Equals checks is used here, so equal instances hash alike: FilePlanetID
            // seeds h and each other value is folded in with XOR.
            int h = FilePlanetID.GetHashCode();
            foreach (object o in new object[] { Service, Scope, Hash, NewVerID, NewUnique, NewVerName, DownloadURL, Lockout })
                if (o != null) h ^= o.GetHashCode();
            return h;
        }
        #endregion

        #region Member Properties
        [XmlIgnore]
        public Service Service
        {
            get
            {
                return service;
            }
            // Setting Service also overwrites Scope with the service's Scope, or with an empty
            // string for null. A Scope set earlier is lost, while a Scope set afterwards is kept
            // even if it differs from the service's.
            set
            {
                service = value;
                if (service != null)
                {
                    scope = service.Scope;
                }
                else
                {
                    scope = String.Empty;
                }
            }
        }
        /// <summary>
        /// The setter leaves Service untouched, so after XML deserialization Scope carries the
        /// value and Service stays null.
        /// </summary>
        public string Scope
        {
            get
            {
                return scope;
            }
            set
            {
                scope = value;
            }
        }
        public string Hash
        {
            get
            {
                return hash;
            }
            set
            {
                hash = value;
            }
        }
        public string NewVerID
        {
            get
            {
                return newVerID;
            }
            set
            {
                newVerID = value;
            }
        }
        public string NewUnique
        {
            get
            {
                return newUnique;
            }
            set
            {
                newUnique = value;
            }
        }
        public string NewVerName
        {
            get
            {
                return newVerName;
            }
            set
            {
                newVerName = value;
            }
        }
        public int FilePlanetID
        {
            get
            {
                return filePlanetID;
            }
            set
            {
                filePlanetID = value;
            }
        }
        public string DownloadURL
        {
            get
            {
                return downloadURL;
            }
            set
            {
                downloadURL = value;
            }
        }
        public string Lockout
        {
            get
            {
                return lockout;
            }
            set
            {
                lockout = value;
            }
        }
        #endregion
    }
}
