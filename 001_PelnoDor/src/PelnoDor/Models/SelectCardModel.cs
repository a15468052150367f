using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorteVo;
using TorteVo.PCSC;
using PCSC = TorteVo.PCSC;

namespace PelnoDor.Models
{
	public class SelectCardModel
	{
		// Текущее состояния контекста ридеров.
		private PCSC.SCardContext context;

		// Ридер
		private TachoCardReader reader;

		// Последний известный статус программы.
		private string status;

		// ПИН код
		private string pin;

		// Выбранный ридер
		private Reader selectedReader = Reader.NotSelectedReader;

		// Список доступных ридеров.
		private SelectCardModel.ReaderList readers;

		// Необходимо ли продолжать наблюдение за состоянием ридера (карта вставлена или нет).
		private bool runReaderStatusesWatching;

		// Необходимо ли продолжать контролировать появление новых ридеров.
		private bool runReaderAppearanceWatching;

		// Таск наблюдающий появление новых ридеров
		private Task readerAppearanceWatchTask;

		// Таск наблюдающий состояния ридеров (карта вставлена или нет)
		private Task readerStatusesWatchTask;

		// Состояние ридеров
		private PCSC.SCARD_READERSTATE[] readerStates;

		// Объект синхронизации доступа к разделяемой области данных
		private readonly object lockObject = new object();

		// Событие на изменения состояния модели
		public event Action Changed;

		// Создает новый объект типа SelectCardModel
		public SelectCardModel(TachoCardReader reader)
		{
			// Получение списка доступных ридеров
			this.reader = reader;
			this.context = this.reader.Context;
			this.readerStates = context
				.GetReaders()
				.Select(r => new PCSC.SCARD_READERSTATE() { m_szReader = r, m_dwCurrentState = 0 })
				.ToArray();
			// A zero timeout only fills in the current event states, so ReaderList starts with
			// real card presence.
			context.SCardGetStatusChange(0, readerStates);
			readers = new ReaderList(readerStates);

			// Выбор выбранного прежде ридера или первого ридера с картой.
			PickUpSelectedReader();

			StartReadersWatching();
		}

		// Вызов события OnChanged.
		protected virtual void OnChanged()
		{
			// A local copy keeps a concurrent unsubscribe from nulling the handler between the
			// check and the call.
			var handler = Changed;
			if (ReferenceEquals(handler, null)) return;
			handler();
		}

		// Статус приложения
		public string Status
		{
			get
			{
				// NotSelectedReader is also marked Removed, so the index check must come first to
				// give its own message.
				if (selectedReader.Index == Reader.NotSelectedReader.Index) return "Устройство чтения не выбрано.";
				if (selectedReader.Removed) return "Устройство чтения не доступно.";
				if (false == selectedReader.CardPresent) return "Карта не найдена.";
				return status ?? "Введите PIN код";
			}
		}

		// Список доступных ридеров.
		public string[] Readers
		{
			get
			{
				return readers.Select(r => r.Name).ToArray();
			}
		}

		// Возвращает индекс выбранного ридера.
		public int SelectedReaderIndex
		{
			get
			{
				return selectedReader.Index;
			}
			set
			{
				var rdrs = readers;
				var prevIdx = selectedReader.Index;
				// Any index outside the list, including -1, selects NotSelectedReader; the PIN is
				// cleared only when the selection actually changes.
				if (rdrs.Count <= value || 0 > value)
				{
					selectedReader = Reader.NotSelectedReader;
				}
				else
				{
					selectedReader = rdrs[value];
				}
				if (prevIdx != selectedReader.Index)
				{
					Pin = string.Empty;
				}
			}
		}

		// Возвращает значение означающее может ли пользователь ввести ПИН код или нет.
		public bool ReadyToGetPin
		{
			get
			{
				return selectedReader.CardPresent;
			}
		}

		// Возвращает значение означающее может ли пользователь нажать кнопку
		public bool ReadyToVerify
		{
			get
			{
				return ReadyToGetPin && false == string.IsNullOrWhiteSpace(Pin);
			}
		}

		// ПИН код.
		public string Pin
		{
			get
			{
				return pin;
			}
			set
			{
				pin = value;
				// Any PIN change discards the message left by the previous check.
				status = null;
			}
		}

		// Неблокирующий вызов IO-операции по проверке ПИН кода.
		public void BeginVerify(Action<string> progressChanged, Action<bool> progressCompleted)
		{
			// Watching pauses for the whole check and is restarted here only on failure.
			StopReadersWatching();
			Task
				.Factory
				.StartNew(() => DoVerify(progressChanged, progressCompleted))
				.ContinueWith(ExceptionHandling.Handler);
		}

		// IO-операция по проверки ПИН кода.
		private void DoVerify(Action<string> progressChanged, Action<bool> progressCompleted)
		{
			// The lock keeps the watchers from replacing the reader list or the selection during
			// the check.
			lock (lockObject)
			{
				try
				{
					progressChanged("Соединение с картой ...");
					reader.Connect(selectedReader.Name);

					progressChanged("Проверка PIN кода ...");
					reader.Verify(Pin);
					// Setting Pin clears status, so the result message must be assigned after it.
					Pin = string.Empty;
					status = "Проверка завершена ...";
					OnChanged();
					progressCompleted(true);
				}
				catch (CardReaderException err)
				{
					reader.Disconnect();
					ExceptionHandling.Log(err);
					Pin = string.Empty;
					status = string.Format("Ошибка: {0}", err.Message);
					OnChanged();
					progressCompleted(false);
					StartReadersWatching();
				}
			}
		}

		// Начать наблюдение за состоянием ридеров.
		private void StartReadersWatching()
		{
			runReaderStatusesWatching = true;
			runReaderAppearanceWatching = true;

			readerStatusesWatchTask =
				Task
					.Factory
					.StartNew(ReaderStatusesWatch)
					.ContinueWith(ExceptionHandling.Handler);
			readerAppearanceWatchTask =
				Task
					.Factory
					.StartNew(ReaderAppearanceWatch)
					.ContinueWith(ExceptionHandling.Handler);
		}

		// Остановить наблюдение за состоянием ридеров.
		private void StopReadersWatching()
		{
			runReaderStatusesWatching = false;
			runReaderAppearanceWatching = false;
			// SCardCancel wakes the infinite waits so that both tasks can see the cleared flags
			// and finish.
			context.SCardCancel();
			readerStatusesWatchTask.Wait();
			readerAppearanceWatchTask.Wait();
		}

		// Выбрать ранее выбранный или первый ридер с картой.
		private void PickUpSelectedReader()
		{
			// Keep the previously selected reader by name, otherwise take the first present reader
			// holding a card, otherwise none.
			this.selectedReader =
				readers.FirstOrDefault(r => r.Name == selectedReader.Name) ??
				readers.FirstOrDefault(r => false == r.Removed && r.CardPresent) ??
				Reader.NotSelectedReader;
		}

		// Tаск наблюдения за состоянием ридеров.
		private void ReaderStatusesWatch()
		{
			// With no readers the loop never runs.
			if (0 == readerStates.Length)
			{
				runReaderStatusesWatching = false;
			}
			while (runReaderStatusesWatching)
			{
				for (var i = 0; i < readerStates.Length; i++)
				{
					// Copying the last event state into the current state makes the next wait
					// block until something differs from what was already seen.
					readerStates[i].m_dwCurrentState = readerStates[i].m_dwEventState;
				}
				try
				{
					// 0xFFFFFFFF is an infinite timeout: the call returns only on a change or
					// after SCardCancel.
					if (false == context.SCardGetStatusChange(0xFFFFFFFF, readerStates))
					{
						continue;
					}
					// The stop flag is checked again after the wait because SCardCancel wakes this
					// call, and again under the lock because a stop may arrive while waiting for
					// it.
					if (false == runReaderStatusesWatching)
					{
						break;
					}

					lock (lockObject)
					{
						if (false == runReaderStatusesWatching)
						{
							break;
						}
						readers.UpdateReaders(readerStates);
						PickUpSelectedReader();
					}

					OnChanged();
				}
				catch (CardReaderException err)
				{
					ExceptionHandling.Log(err);
					runReaderStatusesWatching = false;
					OnChanged();
					break;
				}
			}
		}

		// Таск наблюдения за появлением новых ридеров.
		private void ReaderAppearanceWatch()
		{
			var readerState = new SCARD_READERSTATE[]
			{
				new SCARD_READERSTATE() { m_szReader = "\\\\?PnP?\\Notification", m_dwEventState = 0 },
			};
			while (runReaderAppearanceWatching)
			{
				try
				{
					var oldReaderLists = readers;
					// Per the WinSCard convention for the PnP pseudo-reader, the high 16 bits of
					// the current state hold the known reader count, so the wait returns once the
					// count differs. For 3 readers the value is 0x30000.
					readerState[0].m_dwCurrentState = (UInt32)(readerStates.Length << 16);
					if (false == context.SCardGetStatusChange(0xFFFFFFFF, readerState))
					{
						continue;
					}
					if (false == runReaderAppearanceWatching)
					{
						break;
					}
					// Останавливаем ожидание состояния ридеров
					// - это позволяет обработать новые ридеры.
					runReaderStatusesWatching = false;
					context.SCardCancel();
					// The status task writes into readerStates, so it must finish before the
					// array is replaced. It is waited for outside the lock, which it may be
					// waiting to take.
					readerStatusesWatchTask.Wait();
					lock (lockObject)
					{
						if (false == runReaderAppearanceWatching)
						{
							break;
						}

						readerStates = context
							.GetReaders()
							.Select(r => new PCSC.SCARD_READERSTATE() { m_szReader = r, m_dwCurrentState = 0 })
							.ToArray();
						context.SCardGetStatusChange(0, readerStates);
						var newReaderList = new ReaderList(readerStates);
						// Все карточные НЕ содерживаемые в новом контекст добавляем
						// в данный список.
						oldReaderLists
							.Where(or => false == newReaderList.Any(r => or.Name == r.Name))
							.ToList()
							.ForEach(newReaderList.AddRemoved);
						readers = newReaderList;

						PickUpSelectedReader();
						OnChanged();

						// Восстанавливаем ожидание состояния ридеров.
						runReaderStatusesWatching = true;
						readerStatusesWatchTask = Task.Factory.StartNew(ReaderStatusesWatch);
					}
				}
				catch (CardReaderException err)
				{
					ExceptionHandling.Log(err);
					runReaderAppearanceWatching = false;
					OnChanged();
					break;
				}
			}
		}

		// Закрыть модель.
		internal void Close()
		{
			runReaderAppearanceWatching = false;
			runReaderStatusesWatching = false;
			context.SCardCancel();
			readerAppearanceWatchTask.Wait();
			readerStatusesWatchTask.Wait();
		}

		// Сведения о ридере.
		private class Reader
		{
			// Не выбранный ридер.
			public static readonly Reader NotSelectedReader = new Reader(-1, "Не выбран", removed: true);

			// Конструктор.
			public Reader(int index, string name, bool removed = false, bool cardPresent = false, bool canReadCard = false)
			{
				Index = index;
				Name = name;
				Removed = removed;
				CardPresent = cardPresent;
			}

			// Индекс ридера в списке ридеров
			public int Index { get; set; }

			// Имя ридера
			public string Name { get; set; }

			// Ридер выключен из списка доступных ридеров.
			public bool Removed { get; set; }

			// Карта вставлена
			public bool CardPresent { get; set; }
		}

		// Список доступных ридеров.
		private class ReaderList : List<Reader>
		{
			// Добавляет ридеры в список в соответствии с их состоянием на момент получения
			// контекста.
			public ReaderList(SCARD_READERSTATE[] readerStates)
			{
				for (var i = 0; i < readerStates.Length; i++)
				{
					AddByState(readerStates[i]);
				}
			}

			// Добавить отключенный ридер в список.
			public void AddRemoved(Reader reader)
			{
				// A removed reader takes the next free index at the end of the list.
				reader.Index = this.Count;
				reader.Removed = true;
				Add(reader);
			}

			// Добавить ридер в список.
			public void AddByState(SCARD_READERSTATE readerState)
			{
				// Создаем новый ридер ...
				var reader = new Reader(this.Count, readerState.m_szReader);
				// ... добавляем в список ...
				Add(reader);
				// ... обновляем ридер, согласно состоянию.
				UpdateReader(reader, readerState);
			}

			// Обновить состояния ридеров согласно переданным состояниям.
			internal void UpdateReaders(SCARD_READERSTATE[] readerStates)
			{
				for (int i = 0; i < readerStates.Length; i++)
				{
					var reader =
						this.FirstOrDefault(r => r.Name == readerStates[i].m_szReader);
					if (ReferenceEquals(reader, null))
					{
						// Names always match here because readerStates and readers are built from
						// the same GetReaders result.
						throw new NotSupportedException();
					}
					UpdateReader(reader, readerStates[i]);
				}
			}

			// Обновить состояние ридера ...
			private void UpdateReader(Reader readerStateInfo, PCSC.SCARD_READERSTATE readerState)
			{
				// Only the PRESENT bit is used; other state bits are ignored.
				var state = (SCARD_CARD_STATE)readerState.m_dwEventState;
				// ... обновляем наличие карты в ридере ...
				readerStateInfo.CardPresent = (state & SCARD_CARD_STATE.PRESENT) == SCARD_CARD_STATE.PRESENT;
			}
		}
	}
}
