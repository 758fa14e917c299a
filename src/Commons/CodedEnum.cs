/*
 * Base for code-keyed enumerations: subclasses override Keys, and both getters fill the
 * per-instance list and map from Keys on first access while they are empty.
 */
using System.Collections.Generic;

namespace Commons
{
	public class CodedEnum
	{
		private readonly string _code;
		private readonly List<CodedEnum> _allItems = new List<CodedEnum>();
		private readonly Dictionary<string, CodedEnum> _allItemsMap = new Dictionary<string, CodedEnum>();
		
		public CodedEnum(string code)
		{
			_code = code;
		}
		
		public string Code
		{
			get
            {
				return _code;
			}
		}
		
		public Dictionary<string, CodedEnum> AllItemsMap
		{
            get
            {
				if (_allItemsMap.Count == 0)
				{
					init();
				}
				return _allItemsMap;
			}
		}
		
		public List<CodedEnum> AllItems
        {
            get
            {
				if (_allItems.Count == 0)
				{
					init();
				}
				return _allItems;
			}
		}
		
		private void init()
        {
			// init fills both collections together; a duplicate code makes the map's Add throw,
			// and an empty Keys leaves both empty so init reruns on each access.
			foreach (CodedEnum codedEnum in Keys)
			{
				_allItems.Add(codedEnum);
				_allItemsMap.Add(codedEnum.Code, codedEnum);
			}
		}
		
		protected virtual CodedEnum[] Keys
		{
			get
			{
				return new CodedEnum[]{};
			}
		}
	}
}
