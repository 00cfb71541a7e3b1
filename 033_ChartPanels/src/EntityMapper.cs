using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using LinqToDB.Mapping;
using Utils.Common.Logging;

/// <summary>
/// Реализация регистра отображения полей таблицы сущости в свойства типа.
/// </summary>
/// <typeparam name="T">Тип, содержимое которого записывается в таблицу.</typeparam>
internal sealed class EntityMapper<T>:IRecordAccessor<T>
	where T:class, new()
{
	/// <summary>
	/// Сопоставленный регистр. Организуется как обхект регистрации одного поля. Ключом является имя свойства
	/// типа.
	/// </summary>
	private readonly IDictionary<string, IColumnDescriptor<T>> propertyMaps;
		
	/// <summary>
	/// Сопоставленный регистр. Организуется как обхект регистрации одного поля. Ключом является уникальный
	/// идентификатор поля.
	/// </summary>
	private readonly IDictionary<string, IColumnDescriptor<T>> columnMaps;
		
	/// <summary>
	/// Список источников данных, которые были получены при первом заполнении объекта.
	/// </summary>
	private readonly IList<IDataFeedBase> dataFeeds;
		
	/// <summary>
	/// Последовательность объектов регистрации всех описанных полей таблицы. 
	/// </summary>
	private IReadOnlyList<IColumnDescriptor<T>> columns;

	private Func<T> factory;

	private int startCount;

	private IReadOnlyList<string> names;

	private IReadOnlyList<string> sectionNames;

	private IReadOnlyList<string> tags;

	private string tableName;
		
	/// <summary>
	/// Конструктор создания объекта типа типизированного регистра.
	/// </summary>
	public EntityMapper()
	{
		// One shared empty array starts names, section names and tags, so their getters never
		// return null before assignment.
		string[] empty = Array.Empty<string>();
		SetSectionNames(empty);
		SetTags(empty);
		SetNames(empty);

		propertyMaps=new Dictionary<string, IColumnDescriptor<T>>();
		columnMaps=new Dictionary<string, IColumnDescriptor<T>>();
		dataFeeds=new List<IDataFeedBase>();
	}

	public IReadOnlyList<string> GetNames() => names;

	private void SetNames(IReadOnlyList<string> value) => names=value;

	public IReadOnlyList<string> GetSectionNames() => sectionNames;

	private void SetSectionNames(IReadOnlyList<string> value) => sectionNames=value;

	public IReadOnlyList<string> GetTags() => tags;

	private void SetTags(IReadOnlyList<string> value) => tags=value;

	public string GetTableName() => tableName;

	public void SetTableName(string value) => tableName=value;
		
	/// <summary>
	/// Описывает отряжение одно из пол сущности.
	/// </summary>
	/// <param name="expression">Выражение вовзрата ссылки на поле сущности.</param>
	/// <returns>Объект регистрации поля сущности.</returns>
	/// <exception cref="ArgumentNullException">Argument must not be null - expression</exception>
	/// <exception cref="ArgumentException">Expression is not member expression - expression</exception>
	/// <exception cref="ArgumentException">Property is mapped with another type</exception>
	public IEntityMapper<T, TProperty> GetPropertyBuilder<TProperty>(Expression<Func<T, TProperty>> expression)
	{
		// Each property gets one registration, keyed by member name. Repeated calls for the same
		// property return the same object, so configuration calls accumulate on it.
		if (expression==null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805342755));
			
		//получаем имя свойства объекта на которое направлена ссылка в выражении
		if (expression.Body is not MemberExpression memberExpression)
			throw new ArgumentException(EmbeddedStringLoader.Lookup(1805342766), EmbeddedStringLoader.Lookup(1805342731));

		// Only the member name is used. A nested access such as x => x.A.B registers under "B",
		// the name of the last member.
		string propertyName = memberExpression.Member.Name;
			
		//регистрируем центральную связь свойства объекта и параметров преобразования 
		//между свойством объекта и его отображением в таблице 
		if (!propertyMaps.TryGetValue(propertyName, out IColumnDescriptor<T>? registration))
			propertyMaps[propertyName]=registration=new PropertyMap<TProperty>();
		//registration - это открытый объект регистрации (пре)описания связи отображения поля таблицы
		//в свойство объекта, по его имени.
		if (registration is not IEntityMapper<T, TProperty> propertyRegistry)
			throw new ArgumentException(EmbeddedStringLoader.Lookup(1805342742), EmbeddedStringLoader.Lookup(1805342958));
		return propertyRegistry;
	}
		
	/// <summary>
	/// Starts the mapper: registers every public property of the type (those described through
	/// GetPropertyBuilder keep their settings), applies the mapping attributes, and builds the
	/// accessors of each column. Only the first start builds; later starts are counted.
	/// </summary>
	public void Initialize()
	{
		if (startCount++ > 0)
			return;

		var list = new List<IColumnDescriptor<T>>();
		foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
		{
			if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
				continue;
			if (!propertyMaps.TryGetValue(property.Name, out IColumnDescriptor<T>? registration))
				propertyMaps[property.Name] = registration = CreatePropertyMap(property.PropertyType);
			ApplyAttributes(registration, property);
			if (registration.GetHeader() == null)
				registration.SetHeader(property.Name);

			PropertyInfo info = property;
			registration.SetValueGetter(x => info.GetValue(x));
			registration.SetValueSetter((x, value) => info.SetValue(x, value));
			TypeConverter converter = registration.GetConverter() ?? TypeDescriptor.GetConverter(property.PropertyType);
			Delegate? toText = registration.GetFilterHandler();
			Delegate? fromText = registration.GetSortHandler();
			registration.SetValueFormatter((x, _, _) => toText != null
				? (string?)toText.DynamicInvoke(x, info.GetValue(x))
				: converter.ConvertToInvariantString(info.GetValue(x)));
			registration.SetStringEditor((x, _, text) => info.SetValue(x, fromText != null
				? fromText.DynamicInvoke(x, text)
				: text == null ? null : converter.ConvertFromInvariantString(text)));
			// A column sourced through From with a getter gets its value from the feed on Populate.
			if (registration.GetItemEditor() == null && registration.GetGroupHandler() is Delegate fromFeed)
				registration.SetItemEditor((x, _, feed) => info.SetValue(x, fromFeed.DynamicInvoke(x, feed)));

			columnMaps[registration.GetHeader()!] = registration;
			list.Add(registration);
		}

		// Populate fills the columns sourced from a feed (From); the storage resolves feeds by their type.
		columns = list.Where(x => x.GetDataType() != null).ToArray();
		// Without a name given through SetTableName the table is named by the Table attribute, else the type.
		if (tableName == null)
			SetTableName(typeof(T).GetCustomAttribute<TableAttribute>()?.Name ?? typeof(T).Name);
		// Stored columns are those not excluded; feed-sourced ones are filled on load instead.
		SetNames(list.Where(x => !x.IsFilterable()).Select(x => x.GetHeader()!).ToArray());
		SetSectionNames(list.Where(x => x.IsAllowEditing()).Select(x => x.GetHeader()!).ToArray());
		factory = () => new T();
	}

	/// <summary>
	/// Names of the key columns (PrimaryKey attribute or IsKey), in property order.
	/// </summary>
	public IReadOnlyList<string> GetPropertyKeys() => GetSectionNames();

	/// <summary>
	/// Метод проверяет, что описатель проекции запущен.
	/// </summary>
	private void EnsureStarted()
	{
		// Every record operation requires at least one start. Otherwise it throws
		// NotStartedException with the entity type name.
		if (startCount < 1) 
			throw new NotStartedException(EmbeddedStringLoader.Lookup(1805342965) + typeof(T).FullName + EmbeddedStringLoader.Lookup(1805342930));
	}
		
	/// <summary>
	/// Обновляет информацию об одном из полей регистрации. устанавливает первичный ключ, а также имя колонки
	/// по-умолчанию.
	/// </summary>
	/// <param name="registration">Запись регистрации выполняемого поля.</param>
	/// <param name="propertyInfo">Информация о свойстве.</param>
	private void ApplyAttributes(IColumnDescriptor<T> registration, PropertyInfo propertyInfo)
	{
		// Registrations marked as excluded (by Ignore or either From overload) are left untouched,
		// so attributes never override them.
		if (registration.IsFilterable())
			return;
			
		// A property stays a plain database field only while neither a Column nor a PrimaryKey
		// attribute is found on it.
		bool isDatabaseField = true;
		bool isPrimaryKey = false;
		string? columnName = null;
		foreach (var attribute in propertyInfo.GetCustomAttributes())
		{
			switch (attribute)
			{
				case ColumnAttribute columnAttribute:
					columnName = columnAttribute.Name;
					isDatabaseField = false;
					break;
				case PrimaryKeyAttribute _:
					isDatabaseField = false;
					isPrimaryKey = true;
					break;
			}
		}

		// A property with no mapping attributes, on which no conversion, ColumnName or Store call
		// set the stored flag, ends up excluded. Configuring it explicitly keeps it mapped.
		registration.SetFilterable(!registration.CanFilter() && isDatabaseField);
		// The key flag from the attribute scan is combined with the earlier value.
		registration.SetAllowEditing(registration.IsAllowEditing() || isPrimaryKey);
			
		{
			// A name given through ColumnName takes precedence. The attribute name is used only
			// when no header was set, and it may itself be null.
			if (registration.GetHeader()==null)
				registration.SetHeader(columnName);
		}
	}
		
	/// <summary>
	/// Конструирует эксземпляр объекта регистрации записи поля в сущности.
	/// </summary>
	/// <param name="type">Тип свойства, для которого создается регистрация.</param>
	/// <returns>Объект регистрации для данного типа (предварительно созданный).</returns>
	private IColumnDescriptor<T> CreatePropertyMap(Type type)
	{
		// PropertyMap is nested in a generic class, so its open type takes two arguments: the
		// entity type T first, then the property type.
		Type genericRegistryType = typeof(EntityMapper<>.PropertyMap<>);
		Type[] typeArgs = { typeof(T), type };
		// This builds the same type that GetPropertyBuilder<TProperty> creates, so a registration
		// made here passes its IEntityMapper<T, TProperty> cast later.
		return (IColumnDescriptor<T>)Activator.CreateInstance(genericRegistryType.MakeGenericType(typeArgs))!;
	}
		
	/// <summary>
	/// Создает типизированный объкт результатов навигации выборки базы данных.
	/// </summary>
	public T CreateRecord()
	{
		EnsureStarted();
		return factory();
	}

	/// <summary>
	/// Выполняет чтение определенного поля и возвращает его как объект результата.
	/// </summary>
	/// <param name="dataObject">Объект, из которого необходимо считать данные.</param>
	/// <param name="fieldName">Имя поля, которое необходимо считать.</param>
	/// <param name="fieldValue">Значение считанного поля.</param>
	/// <returns>Результат операции чтения.</returns>
	/// <exception cref="ArgumentNullException">fieldName is null</exception>
	/// <exception cref="ArgumentNullException">dataObject is null</exception>
	public bool TryGetValue(T dataObject, string fieldName, out object? fieldValue)
	{
		if (dataObject==null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805342890));
		if (fieldName==null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805342897));
		EnsureStarted();
			
		try
		{
			// Lookup is by column key in columnMaps, not by property name. An unknown key returns
			// false without logging.
			if (!columnMaps.TryGetValue(fieldName, out IColumnDescriptor<T>? registration))
			{
				fieldValue=null;
				return false;
			}
			// Any exception from the getter is logged as a warning and reported as false, never
			// rethrown.
			fieldValue = registration.GetValueGetter()(dataObject);
			return true;
		}
		catch (Exception e)
		{
			LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805342908) + GetTableName() + EmbeddedStringLoader.Lookup(1805331924) + fieldName + EmbeddedStringLoader.Lookup(1805342871) + e);
			fieldValue = null;
			return false;
		}
	}
		
	/// <summary>
	/// Записывает переданное поле в описанное свойство объекта результата.
	/// </summary>
	/// <param name="dataObject">Объект рузультата выборки данных.</param>
	/// <param name="fieldName">Имя поля, которое необходимо записать.</param>
	/// <param name="fieldValue">Значение поля, которое необходимо записать.</param>
	/// <returns>Результат операции записи.</returns>
	/// <exception cref="ArgumentNullException">dataObject is null</exception>
	/// <exception cref="ArgumentNullException">fieldName is null</exception>
	public bool TrySetValue(T dataObject, string fieldName, object? fieldValue)
	{
		if (dataObject==null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805343083));
		if (fieldName==null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805343094));
		EnsureStarted();
			
		try
		{
			if (!columnMaps.TryGetValue(fieldName, out IColumnDescriptor<T>? registration))
				return false;
				
			// A conversion or cast failure inside the setter is logged together with the offending
			// value, and false is returned.
			registration.GetValueSetter()(dataObject, fieldValue);
			return true;
		}
		catch (Exception e)
		{
			LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805343101) + fieldValue + EmbeddedStringLoader.Lookup(1805322968) + GetTableName() + EmbeddedStringLoader.Lookup(1805331924) + fieldName + EmbeddedStringLoader.Lookup(1805342871) + e);
			return false;
		}
	}
		
	/// <summary>
	/// Метод выполняет попытку считать указанное значение поля объекта в строку.
	/// </summary>
	/// <param name="dataObject">Объект результата операции выборки.</param>
	/// <param name="fieldName">Имя поля, которое необходимо считать.</param>
	/// <param name="valueString">Значение поля в строковом представлении.</param>
	/// <returns>Резултат попытки.</returns>
	/// <exception cref="ArgumentNullException">fieldName is null</exception>
	/// <exception cref="ArgumentNullException">dataObject is null</exception>
	public bool TryGetString(T dataObject, string fieldName, out string? valueString)
	{
		if (dataObject==null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805343058));
		if (fieldName==null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805343065));
		EnsureStarted();
			
		// This lookup is outside the try, so only formatter failures are logged.
		if (!columnMaps.TryGetValue(fieldName, out IColumnDescriptor<T>? registration))
		{
			valueString=null;
			return false;
		}
			
		try
		{
			// When no formatter is set, the result is still true, with a null string.
			valueString=registration.GetValueFormatter()?.Invoke(dataObject, registration, fieldName);
			return true;
		}
		catch (Exception e)
		{
			LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805342908) + GetTableName() + EmbeddedStringLoader.Lookup(1805331924) + fieldName + EmbeddedStringLoader.Lookup(1805342871) + e);
			valueString = null;
			return false;
		}
	}
		
	/// <summary>
	/// Метод выполняет попытку записать переданное значение в одно из полей объекта результата навигации.
	/// </summary>
	/// <param name="dataObject">Объект результата навигации выборки БД.</param>
	/// <param name="fieldName">Имя поля, которое необходимо записать.</param>
	/// <param name="valueString">Значение поля в строковом представлении.</param>
	/// <returns>Результат операции.</returns>
	/// <exception cref="ArgumentNullException">dataObject is null</exception>
	/// <exception cref="ArgumentNullException">fieldName is null</exception>
	public bool TrySetString(T dataObject, string fieldName, string? valueString)
	{
		if (dataObject==null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805343012));
		if (fieldName==null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805343027));
		EnsureStarted();
			
		try
		{
			if (!columnMaps.TryGetValue(fieldName, out IColumnDescriptor<T>? registration))
				return false;
			// When no string editor is set, nothing is written, yet true is returned.
			registration.GetStringEditor()?.Invoke(dataObject, registration, valueString);
			return true;
		}
		catch (Exception e)
		{
			LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805343101) + valueString + EmbeddedStringLoader.Lookup(1805322968) + GetTableName() + EmbeddedStringLoader.Lookup(1805331924) + fieldName + EmbeddedStringLoader.Lookup(1805342871) + e);
			return false;
		}
	}

	/// <summary>
	/// Заполняет объект данными источников, соответствующих описанным полям.
	/// </summary>
	/// <param name="dataObject">Объект, который необходимо заполнить.</param>
	/// <param name="resolver">Поставщик источников данных.</param>
	/// <exception cref="ArgumentNullException">dataObject is null</exception>
	/// <exception cref="ArgumentNullException">resolver is null</exception>
	/// <exception cref="ColumnValidationException">Ошибка заполнения одного из полей.</exception>
	public void Populate(T dataObject, IEntityResolver resolver)
	{
		if (dataObject==null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805343038));
		if (resolver==null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805342981));
		EnsureStarted();

		// The name of the column being filled is tracked so that a failure can be reported against
		// it. It stays empty if the loop never starts.
		string? columnName = string.Empty;
		try
		{
			int n = 0;
			//выбираем все последовательно набранные регистрации описанных полей таблицы
			while (n < columns.Count)
			{
				IColumnDescriptor<T> registration = columns[n];
				columnName = registration.GetHeader();

				IDataFeedBase dataFeed;
				// Data feeds are resolved once per column position on the first Populate and
				// cached by index. Later calls reuse dataFeeds[n], so the order and count of
				// columns must not change between calls.
				if (n >= dataFeeds.Count)
				{
					// The feed type comes from the TRegistry given to From. A column without From
					// passes a null type to the resolver.
					dataFeed = resolver.GetDataFeed(registration.GetDataType());
					dataFeeds.Add(dataFeed);
				}
				else
					dataFeed = dataFeeds[n];
				// Columns without an item editor still take a cached feed slot, which keeps the
				// indexes aligned.
				registration.GetItemEditor()?.Invoke(dataObject, registration, dataFeed);
				n++;
			}
		}
		catch (Exception e)
		{
			// Every failure, including resolver errors and cast errors, is rethrown as
			// ColumnValidationException with the table name and column name, and the original
			// exception is kept as the inner one.
			throw new ColumnValidationException(GetTableName(), columnName, e);
		}
	}
	
	/// <summary>
	/// Описание свойств поля в объекте проекции.
	/// </summary>
	/// <typeparam name="TProperty"></typeparam>
	private sealed class PropertyMap<TProperty>:IColumnDescriptor<T>,IEntityMapper<T, TProperty>
	{
		/// <summary>
		/// Признак того, что поле исключено из отображения.
		/// </summary>
		private bool filterable;
			
		/// <summary>
		/// Делегат преобразования значения свойства в строку.
		/// </summary>
		private Delegate? filterHandler;
			
		/// <summary>
		/// Делегат преобразования строки в значение свойства.
		/// </summary>
		private Delegate? sortHandler;
			
		/// <summary>
		/// Делегат получения значения свойства из источника данных.
		/// </summary>
		private Delegate? groupHandler;
			
		/// <summary>
		/// Конвертор типов значения колонки.
		/// </summary>
		private TypeConverter? converter;
			
		/// <summary>
		/// Имя колонки.
		/// </summary>
		private string? header;
			
		/// <summary>
		/// Состояние объкта при котором это свойство таблицы должно являться ключевым в данной таблице.
		/// </summary>
		private bool allowEditing;

		private Action<T, IColumnDescriptor<T>, string?>? stringEditor;

		private Action<T, IColumnDescriptor<T>, IDataFeedBase>? itemEditor;

		private Func<T, IColumnDescriptor<T>, string?, string?>? valueFormatter;

		private Func<T, object?>? valueGetter;

		private Action<T, object?>? valueSetter;

		private bool canSort;

		private bool canFilter;

		/// <summary>
		/// Тип регистрации объекта.
		/// </summary>
		private Type? dataType;

		public bool IsFilterable() => filterable;

		public void SetFilterable(bool value) => filterable=value;

		public Delegate? GetFilterHandler() => filterHandler;

		public void SetFilterHandler(Delegate? value) => filterHandler=value;

		public Delegate? GetSortHandler() => sortHandler;

		public void SetSortHandler(Delegate? value) => sortHandler=value;

		public Delegate? GetGroupHandler() => groupHandler;

		public void SetGroupHandler(Delegate? value) => groupHandler=value;

		public TypeConverter? GetConverter() => converter;

		public void SetConverter(TypeConverter? value) => converter=value;

		public string? GetHeader() => header;

		public void SetHeader(string? value) => header=value;

		public bool IsAllowEditing() => allowEditing;

		public void SetAllowEditing(bool value) => allowEditing=value;

		public Action<T, IColumnDescriptor<T>, string?>? GetStringEditor() => stringEditor;

		public void SetStringEditor(Action<T, IColumnDescriptor<T>, string?>? value) => stringEditor=value;

		public Action<T, IColumnDescriptor<T>, IDataFeedBase>? GetItemEditor() => itemEditor;

		public void SetItemEditor(Action<T, IColumnDescriptor<T>, IDataFeedBase>? value) => itemEditor=value;

		public Func<T, IColumnDescriptor<T>, string?, string?>? GetValueFormatter() => valueFormatter;

		public void SetValueFormatter(Func<T, IColumnDescriptor<T>, string?, string?>? value) => valueFormatter=value;

		public Func<T, object?>? GetValueGetter() => valueGetter;

		public void SetValueGetter(Func<T, object?>? value) => valueGetter=value;

		public Action<T, object?>? GetValueSetter() => valueSetter;

		public void SetValueSetter(Action<T, object?>? value) => valueSetter=value;

		public bool CanSort() => canSort;

		public void SetCanSort(bool value) => canSort=value;

		public bool CanFilter() => canFilter;

		public void SetCanFilter(bool value) => canFilter=value;

		public Type? GetDataType() => dataType;

		private void SetDataType(Type value) => dataType=value;

		IEntityMapper<T, TProperty> IEntityMapper<T, TProperty>.Ignore()
		{
			// Marks the column excluded, which makes ApplyAttributes skip it entirely.
			SetFilterable(true);
			return this;
		}

		IEntityMapper<T, TProperty> IEntityMapper<T, TProperty>.ConvertTo(Func<T, TProperty, string?> conversion)
		{
			// Setting a text conversion also marks the column as stored, which keeps it from being
			// excluded by the attribute scan.
			SetFilterHandler(conversion);
			SetCanFilter(true);
			return this;
		}

		IEntityMapper<T, TProperty> IEntityMapper<T, TProperty>.ConvertFrom(Func<T, string?, TProperty> conversion)
		{
			// The reverse conversion likewise marks the column as stored.
			SetSortHandler(conversion);
			SetCanFilter(true);
			return this;
		}

		IEntityMapper<T, TProperty> IEntityMapper<T, TProperty>.From<TRegistry>(Func<T, TRegistry, TProperty> conversionFrom)
		{
			// This overload records only the delegate; Populate calls the item editor, not this
			// handler.
			SetGroupHandler(conversionFrom);
			SetCanSort(true);
			// Sourcing a column from a feed excludes it from attribute processing.
			SetFilterable(true);
			// The recorded TRegistry type is what Populate asks the resolver for.
			SetDataType(typeof(TRegistry));
			return this;
		}

		IEntityMapper<T, TProperty> IEntityMapper<T, TProperty>.From<TRegistry>(Action<T, TRegistry> action)
		{
			SetDataType(typeof(TRegistry));
			SetCanSort(true);
			SetFilterable(true);
			// The feed is cast to TRegistry. A resolver that returns another type causes an
			// InvalidCastException, which Populate wraps.
			SetItemEditor((instance, registration, column) => action(instance, (TRegistry)column));
			return this;
		}

		IEntityMapper<T, TProperty> IEntityMapper<T, TProperty>.ColumnName(string name)
		{
			// An explicit name also marks the column as stored and prevents the attribute name
			// from replacing it.
			SetHeader(name);
			SetCanFilter(true);
			return this;
		}

		IEntityMapper<T, TProperty> IEntityMapper<T, TProperty>.Store()
		{
			// This only marks the column as stored, so a property without attributes is not
			// excluded.
			SetCanFilter(true);
			return this;
		}

		IEntityMapper<T, TProperty> IEntityMapper<T, TProperty>.IsKey()
		{
			// The key flag set here is kept by the attribute scan in ApplyAttributes, which can
			// only add a key from the PrimaryKey attribute.
			SetAllowEditing(true);
			return this;
		}
	}
}
