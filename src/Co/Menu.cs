/*
 * The menu framework's descriptions: what a menu implements, the entries that name its data and
 * style settings, and the nodes and styles that hold their values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Co
{
	public enum EnumerationType { Style, Data }
	public enum MenuType { Popup }
	public enum InfosType { String, Vector2 }
	public enum Template { Jalrobex }

	public interface IMenu<TStyle, TData> where TStyle : InfosEnum where TData : InfosEnum
	{
		RectTransform RectTr { get; set; }
		DataNode CurrentData { get; set; }
		bool IsPopup { get; }
		bool IsSelected { get; set; }
		void Init(DataNode pDesc, Transform pParent, Style pStyle);
		IEnumerator OnOpen();
		IEnumerator OnClose();
		void Select(DataNode pNode);
		void Deselect(DataNode pNode);
	}

	/// <summary>
	/// One entry of a menu's data or style; its name is the key of its value.
	/// </summary>
	public abstract class InfosEnum
	{
		public string Value { get; }

		protected InfosEnum(string pName, InfosType pType, string pDescription, Template pTemplate)
		{
			Value = pName;
		}

		public abstract EnumerationType GetEnumType();
		public abstract string GetRefClassName();
		public abstract MenuType GetMenuType();
	}

	public class DataNode
	{
		public string Name { get; set; }
		public string Value { get; set; }
		public Dictionary<string, DataNode> ContentNode { get; } = new Dictionary<string, DataNode>();
	}

	public class Style
	{
		public Dictionary<string, object> Content { get; } = new Dictionary<string, object>();

		public Vector2 GetVec2(InfosEnum pEntry)
		{
			return (Vector2)Content[pEntry.Value];
		}
	}
}
