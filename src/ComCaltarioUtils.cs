namespace Com.Caltario.Utils { }
