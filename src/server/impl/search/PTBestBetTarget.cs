using com.dalrilia.server.search.admin;

namespace com.dalrilia.server.impl.search
{

	/// <summary>
	/// A POJO unit representing a BestBet target (i.e. which object the BestBet should point to).
	/// This class is a conduit to pass Best Bet target information between schemas.
	/// </summary>
	public class PTBestBetTarget : IPTBestBetTarget
	{

		private string _type;
		private string _id;
		private string _name;

		/// <summary>
		/// Every field starts as null; callers fill them in through the setters.
		/// </summary>
		public PTBestBetTarget()
		{
			_id = null;
			_type = null;
			_name = null;
		}

		/// <summary>
		/// Parameters run id, type, name, which differs from the field declaration order, so
		/// positional calls must follow this signature.
		/// </summary>
		public PTBestBetTarget(string id, string type, string name)
		{
			this._id = id;
			this._type = type;
			this._name = name;
		}

		public virtual string getType()
		{
			return _type;
		}

		public virtual void setType(string type)
		{
			_type = type;
		}

		public virtual string getId()
		{
			return _id;
		}

		public virtual void setId(string id)
		{
			_id = id;
		}

		public virtual string getName()
		{
			return _name;
		}

		public virtual void setName(string name)
		{
			_name = name;
		}
	}
}
