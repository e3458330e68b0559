-- Schema of the local vehicle database crs_selection.sqlite: every table and column that
-- 005_CRSSourceCode/src/Shared/LocalCRSDataAccess.cs reads. Language-suffixed columns come once per
-- language suffix that LocalCRSDataAccess uses (nld, enu, ger, ..., ukr; enu is the default).
-- Ids, years and months are INTEGER (uint/int/long and enums in the readers); names and texts are TEXT.
-- vehicles.display_make_id is 0 when the vehicle is shown under its own make.

CREATE TABLE vehicles (
    id INTEGER PRIMARY KEY,
    rec_id INTEGER NOT NULL,
    region_id INTEGER NOT NULL,
    vehicle_type INTEGER NOT NULL,
    make_id INTEGER NOT NULL,
    display_make_id INTEGER NOT NULL DEFAULT 0,
    model_id INTEGER NOT NULL,
    model_info_id INTEGER NOT NULL,
    extra_model_info_id INTEGER NOT NULL,
    body_style_id INTEGER NOT NULL,
    body_style_info_id INTEGER NOT NULL,
    roof_info_type_id INTEGER,
    year_start_id INTEGER NOT NULL,
    month_start_id INTEGER,
    year_end_id INTEGER NOT NULL,
    month_end_id INTEGER,
    fuel_type_id INTEGER NOT NULL,
    graphic_id INTEGER NOT NULL
);

CREATE TABLE makes (
    id INTEGER PRIMARY KEY,
    make TEXT NOT NULL
);

CREATE TABLE models (
    id INTEGER PRIMARY KEY,
    model TEXT NOT NULL
);

CREATE TABLE model_info (
    id INTEGER PRIMARY KEY,
    info TEXT NOT NULL
);

CREATE TABLE extra_model_info (
    id INTEGER PRIMARY KEY,
    info TEXT NOT NULL
);

CREATE TABLE body_style (
    id INTEGER PRIMARY KEY,
    body_style_id INTEGER NOT NULL
);

CREATE TABLE body_styles (
    id INTEGER PRIMARY KEY,
    style_nld TEXT,
    style_enu TEXT,
    style_ger TEXT,
    style_fra TEXT,
    style_esp TEXT,
    style_por TEXT,
    style_ita TEXT,
    style_pol TEXT,
    style_cze TEXT,
    style_swe TEXT,
    style_dan TEXT,
    style_nor TEXT,
    style_fin TEXT,
    style_hun TEXT,
    style_hrv TEXT,
    style_heb TEXT,
    style_slv TEXT,
    style_rus TEXT,
    style_ara TEXT,
    style_ukr TEXT
);

CREATE TABLE body_style_info (
    id INTEGER PRIMARY KEY,
    info TEXT NOT NULL
);

CREATE TABLE style_info_types (
    info TEXT PRIMARY KEY,
    info_nld TEXT,
    info_enu TEXT,
    info_ger TEXT,
    info_fra TEXT,
    info_esp TEXT,
    info_por TEXT,
    info_ita TEXT,
    info_pol TEXT,
    info_cze TEXT,
    info_swe TEXT,
    info_dan TEXT,
    info_nor TEXT,
    info_fin TEXT,
    info_hun TEXT,
    info_hrv TEXT,
    info_heb TEXT,
    info_slv TEXT,
    info_rus TEXT,
    info_ara TEXT,
    info_ukr TEXT
);

CREATE TABLE roof_info_types (
    id INTEGER PRIMARY KEY,
    info_nld TEXT,
    info_enu TEXT,
    info_ger TEXT,
    info_fra TEXT,
    info_esp TEXT,
    info_por TEXT,
    info_ita TEXT,
    info_pol TEXT,
    info_cze TEXT,
    info_swe TEXT,
    info_dan TEXT,
    info_nor TEXT,
    info_fin TEXT,
    info_hun TEXT,
    info_hrv TEXT,
    info_heb TEXT,
    info_slv TEXT,
    info_rus TEXT,
    info_ara TEXT,
    info_ukr TEXT
);

CREATE TABLE years (
    id INTEGER PRIMARY KEY,
    year INTEGER NOT NULL
);

CREATE TABLE months (
    id INTEGER PRIMARY KEY
);

CREATE TABLE fuel_types (
    id INTEGER PRIMARY KEY,
    type TEXT NOT NULL,
    type_nld TEXT,
    type_enu TEXT,
    type_ger TEXT,
    type_fra TEXT,
    type_esp TEXT,
    type_por TEXT,
    type_ita TEXT,
    type_pol TEXT,
    type_cze TEXT,
    type_swe TEXT,
    type_dan TEXT,
    type_nor TEXT,
    type_fin TEXT,
    type_hun TEXT,
    type_hrv TEXT,
    type_heb TEXT,
    type_slv TEXT,
    type_rus TEXT,
    type_ara TEXT,
    type_ukr TEXT
);

CREATE TABLE graphics (
    id INTEGER PRIMARY KEY,
    vehicle_file_nr TEXT NOT NULL,
    components TEXT,
    upd_version TEXT,
    upd_package TEXT,
    release TEXT
);

CREATE TABLE cross_link (
    rec_id INTEGER NOT NULL,
    dat_nr TEXT NOT NULL
);

CREATE TABLE qr_codes (
    rec_id INTEGER NOT NULL,
    qr_code TEXT NOT NULL
);

CREATE TABLE vehicle_types (
    id INTEGER PRIMARY KEY,
    type_nld TEXT,
    type_enu TEXT,
    type_ger TEXT,
    type_fra TEXT,
    type_esp TEXT,
    type_por TEXT,
    type_ita TEXT,
    type_pol TEXT,
    type_cze TEXT,
    type_swe TEXT,
    type_dan TEXT,
    type_nor TEXT,
    type_fin TEXT,
    type_hun TEXT,
    type_hrv TEXT,
    type_heb TEXT,
    type_slv TEXT,
    type_rus TEXT,
    type_ara TEXT,
    type_ukr TEXT
);

CREATE TABLE version_history (
    id INTEGER PRIMARY KEY,
    label TEXT NOT NULL
);

CREATE TABLE trans_text_std (
    str_id INTEGER PRIMARY KEY,
    std_text_nld TEXT,
    std_text_enu TEXT,
    std_text_ger TEXT,
    std_text_fra TEXT,
    std_text_esp TEXT,
    std_text_por TEXT,
    std_text_ita TEXT,
    std_text_pol TEXT,
    std_text_cze TEXT,
    std_text_swe TEXT,
    std_text_dan TEXT,
    std_text_nor TEXT,
    std_text_fin TEXT,
    std_text_hun TEXT,
    std_text_hrv TEXT,
    std_text_heb TEXT,
    std_text_slv TEXT,
    std_text_rus TEXT,
    std_text_ara TEXT,
    std_text_ukr TEXT
);

CREATE TABLE trans_text_att (
    str_id INTEGER PRIMARY KEY,
    att_text_nld TEXT,
    att_text_enu TEXT,
    att_text_ger TEXT,
    att_text_fra TEXT,
    att_text_esp TEXT,
    att_text_por TEXT,
    att_text_ita TEXT,
    att_text_pol TEXT,
    att_text_cze TEXT,
    att_text_swe TEXT,
    att_text_dan TEXT,
    att_text_nor TEXT,
    att_text_fin TEXT,
    att_text_hun TEXT,
    att_text_hrv TEXT,
    att_text_heb TEXT,
    att_text_slv TEXT,
    att_text_rus TEXT,
    att_text_ara TEXT,
    att_text_ukr TEXT
);
