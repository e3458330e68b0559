-- Stand-in incremental database update after the data set's own version (vehicledata/vehicles.sql, 2026.12.1):
-- run on a copy of that database, it makes version 2026.12.2 with one changed vehicle graphic (the Golf GTE with a
-- steel roof, rec_id 1001, gets a seat-belt pretensioner) and one added vehicle (Ford F-150 Lightning in the EU,
-- rec_id 1011). UpdateHost serves it as the incremental update.

UPDATE graphics SET components = 'AB;HV;SB', upd_version = '2', upd_package = '2026.12.2' WHERE id = 1;

INSERT INTO graphics (id, vehicle_file_nr, components, upd_version, upd_package, release) VALUES
    (11, '0001011', 'AB;HV', '1', '2026.12.2', '2026.12');

INSERT INTO vehicles (id, rec_id, region_id, vehicle_type, make_id, display_make_id, model_id, model_info_id,
    extra_model_info_id, body_style_id, body_style_info_id, roof_info_type_id, year_start_id, month_start_id,
    year_end_id, month_end_id, fuel_type_id, graphic_id) VALUES
    (11, 1011, 2, 1, 6, 0, 6, 6, 6, 5, 5, 1, 2022, 4, 2025, 12, 5, 11);

INSERT INTO version_history (id, label) VALUES (2, '2026.12.2');
