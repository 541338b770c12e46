/*
 * Describes a filestream root path by numeric id, path string and path type, with value equality
 * over those three fields so instances can be compared and used as hash keys. The == and !=
 * operators go through the static object.Equals, which settles nulls and identical references
 * before reaching the typed Equals.
 */
using SELNEVO.Utilities;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    public class FilestreamRootPath
    {
        public FilestreamRootPath(int id, string rootPath, RootPathType type)
        {
            Id = id;
            Path = rootPath;
            PathType = type;
        }

        public int Id { get; private set; }

        public string Path { get; private set; }

        public RootPathType PathType { get; private set; }

        #region overrides

        public override bool Equals(object obj)
        {
            if (null == obj)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Only an object whose runtime type is exactly FilestreamRootPath can be equal; a
            // subclass instance compares false even when its fields match.
            return obj.GetType() == typeof (FilestreamRootPath) && Equals((FilestreamRootPath) obj);
        }

        public bool Equals(FilestreamRootPath other)
        {
            if (other == null)
                return false;

            return ReferenceEquals(this, other)
                   || (other.Id == Id
                       && other.Path == Path && other.PathType == PathType);
        }

        public override int GetHashCode()
        {
            if (this == null)
                return 0;

            unchecked
            {
                // Each field's hash is multiplied by 397 and XORed in, wrapping on overflow inside
                // unchecked; equal instances hash alike because the same three fields feed Equals.
                var hashCode = Id.GetHashCode()*397;
                hashCode = hashCode ^ (Path.GetHashCode()*397);
                hashCode = hashCode ^ (PathType.GetHashCode()*397);

                return hashCode;
            }
        }

        public static bool operator ==(FilestreamRootPath left, FilestreamRootPath right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(FilestreamRootPath left, FilestreamRootPath right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
